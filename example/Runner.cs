using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DradaFen;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    // What the Unity player does around the game: loads the first scene, runs frames, hands over the user's input.
    public class Runner
    {
        public const float FrameTime = 1f / 60f;
        public const string Usage = "commands: screen | click NAME | type NAME TEXT | swipe DX | tap | keys KEY... | look NAME | look YAW PITCH | wait SECONDS | quit";

        public readonly Settings Settings;
        public bool Quit { get; private set; }
        readonly bool realTime;
        readonly Stopwatch clock = new Stopwatch();
        double lastFrame;

        // realTime: frames last what the wall clock says (the program); otherwise each frame is 1/60 s (tests).
        public Runner(Settings settings, bool realTime)
        {
            Settings = settings;
            this.realTime = realTime;
        }

        public void Start()
        {
            Host.Reset();
            // The game's own statics outlive the objects of a previous start.
            Alert.hidden = true;
            FBConnect.isLogged = false;
            RegisterKit.OnUserDataReady = RegisterKit.OnUserDataError = RegisterKit.OnUserLogOut = null;
            Host.PlayerPrefsPath = Settings.PlayerPrefsPath;
            Host.SupportsGyroscope = !Settings.NoGyroscope;
            if (Settings.ImagePath != null) MobileKit.ImagePath = Settings.ImagePath;
            Quit = false;
            Scenes.Register(Settings);
            SceneManager.LoadScene(0);
            clock.Restart();
            lastFrame = 0;
            Step(FrameTime);
        }

        public void Step(float dt) => Host.Step(dt);

        // One frame: 1/60 s of simulated time, or at real time the time since the last frame (about 60 a second).
        public void Frame()
        {
            if (!realTime) { Step(FrameTime); return; }
            double now = clock.Elapsed.TotalSeconds, early = lastFrame + FrameTime - now;
            if (early > 0) { Thread.Sleep(TimeSpan.FromSeconds(early)); now = clock.Elapsed.TotalSeconds; }
            Step((float)Math.Min(now - lastFrame, 0.1));
            lastFrame = now;
        }

        // Runs one typed command and returns its output (an exception in the game is logged, as Unity's UI does).
        public string Execute(string line)
        {
            try { return Run(line); }
            catch (Exception e) { Debug.LogException(e); return "error: " + e.GetType().Name + ": " + e.Message; }
        }

        string Run(string line)
        {
            var p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0 || p[0].StartsWith("#")) return "";
            float a = 0, b = 0;
            bool Num(int i, out float v) => float.TryParse(p[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v);
            switch (p[0])
            {
                case "screen" when p.Length == 1: return Screen();
                case "click" when p.Length == 2: return Click(p[1]);
                case "type" when p.Length >= 2: return TypeText(p[1], Regex.Match(line.Trim(), @"^type\s+\S+\s?(.*)$").Groups[1].Value);
                case "swipe" when p.Length == 2 && Num(1, out a): Swipe(a); return "";
                case "tap" when p.Length == 1: Swipe(0); return "";
                case "keys" when p.Length >= 2: return Keys(p.Skip(1).ToArray());
                case "look" when p.Length == 2: return Look(p[1]);
                case "look" when p.Length == 3 && Num(1, out a) && Num(2, out b): return Look(Quaternion.Euler(-b, a, 0));
                case "wait" when p.Length == 2 && Num(1, out a): Wait(a); return "";
                case "quit" when p.Length == 1: Quit = true; return "";
            }
            return Usage;
        }

        // The active scene's name, then every active Text, InputField, Button and GazeButton, one a line.
        string Screen()
        {
            var sb = new StringBuilder(SceneManager.GetActiveScene().name);
            foreach (var t in Object.FindObjectsOfType<Transform>())
                if (t.parent == null) List(t, sb, null);
            return sb.ToString();
        }

        static void List(Transform t, StringBuilder sb, Text shown)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy) return;
            if (go.GetComponent<InputField>() is InputField input)
            {
                string text = input.text == "" && input.placeholder is Text ph ? "[" + ph.text + "]" : input.text;
                sb.Append("\nInputField " + go.name + ": " + Clean(text) + Alpha(t, input.textComponent));
                return;
            }
            var button = go.GetComponent<Button>();
            var gaze = go.GetComponent<GazeButton>();
            if (button != null || gaze != null)
            {
                shown = go.GetComponentInChildren<Text>();
                sb.Append("\n" + (button != null ? "Button " : "GazeButton ") + go.name + ": " + Clean(shown != null ? shown.text : "")
                    + (go.GetComponent<Image>() is Image img && img.sprite != null && !string.IsNullOrEmpty(img.sprite.name) ? " [" + img.sprite.name + "]" : "")
                    + (button != null && !button.interactable || gaze != null && !gaze.Active ? " (disabled)" : "") + Alpha(t, shown));
            }
            else if (go.GetComponent<Text>() is Text text && text != shown)
                sb.Append("\nText " + go.name + ": " + Clean(text.text) + Alpha(t, text));
            else if (go.GetComponent<Image>() is Image image && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name))
                sb.Append("\nImage " + go.name + ": " + image.sprite.name + Alpha(t, image));
            foreach (Transform child in t) List(child, sb, shown);
        }

        // The text's alpha with the canvas groups above it, when it isn't fully visible.
        static string Alpha(Transform t, Graphic g)
        {
            float alpha = g != null ? g.color.a : 1;
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group) alpha *= group.alpha;
            return alpha < 0.01f ? " (invisible)" : alpha < 0.99f ? " (alpha " + alpha.ToString("0.##", CultureInfo.InvariantCulture) + ")" : "";
        }

        static string Clean(string s)
        {
            s = (s ?? "").Replace("\r", "").Trim('\n').Replace("\n", " | ");
            return s.Length > 400 ? "..." + s.Substring(s.Length - 400) : s;
        }

        static string Click(string name)
        {
            var buttons = Object.FindObjectsOfType<Button>().Where(b => b.name == name && b.gameObject.activeInHierarchy).ToList();
            if (buttons.Count == 0) return "error: no active button " + name;
            var button = buttons.FirstOrDefault(b => b.interactable && b.enabled);
            if (button == null) return "error: button " + name + " is not interactable";
            button.onClick.Invoke();
            return "";
        }

        static string TypeText(string name, string text)
        {
            var field = Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == name && f.gameObject.activeInHierarchy);
            if (field == null) return "error: no active input field " + name;
            field.text = text;
            return "";
        }

        // Press at the screen's centre, move by dx over a few frames, release (dx 0: a tap).
        void Swipe(float dx)
        {
            var centre = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
            int steps = dx == 0 ? 0 : 5;
            for (int i = 0; i <= steps; i++)
            {
                Host.SetMouse(centre + new Vector3(steps == 0 ? 0 : dx * i / steps, 0, 0), true);
                Frame();
            }
            Host.SetMouse(centre + new Vector3(dx, 0, 0), false);
            Frame();
        }

        string Keys(string[] names)
        {
            var keys = new KeyCode[names.Length];
            for (int i = 0; i < names.Length; i++)
                if (!Enum.TryParse(names[i], true, out keys[i])) return "error: unknown key " + names[i];
            Host.PressKeys(keys);
            Frame();
            return "";
        }

        // Turns the head (the main camera) to face an active object, or to a yaw and pitch in degrees.
        static string Look(string name)
        {
            var target = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name);
            if (target == null) return "error: no active object " + name;
            var cam = Camera.main;
            if (cam == null) return "error: no main camera";
            var dir = target.position - cam.transform.position;
            return dir.sqrMagnitude < 1e-8f ? "error: the camera is at " + name : Look(Quaternion.LookRotation(dir));
        }

        static string Look(Quaternion rotation)
        {
            var cam = Camera.main;
            if (cam == null) return "error: no main camera";
            cam.transform.rotation = rotation;
            return "";
        }

        public void Wait(float seconds)
        {
            if (!realTime)
            {
                for (int n = (int)Math.Round(seconds / FrameTime); n > 0 && !Host.QuitRequested; n--) Step(FrameTime);
                return;
            }
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end && !Host.QuitRequested) Frame();
        }
    }
}
