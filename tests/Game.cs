using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // One start of the game through the example's scenes (simulated frames), against one backend stand-in for the whole run.
    public class Game : IDisposable
    {
        static Server.Backend backend;
        static readonly HttpClient http = new HttpClient();
        public static string Url => (backend ??= new Server.Backend(0)).Url;

        public readonly Runner Runner;
        readonly string prefs = Path.GetTempFileName();

        // terms: the terms were accepted before (HowTo's Start goes straight on); prefs: PlayerPrefs to start with;
        // backend: another address (one where nothing answers).
        public Game(bool terms = true, bool noGyro = false, Dictionary<string, object> prefs = null, string backend = null)
        {
            var start = new Dictionary<string, object>(prefs ?? new Dictionary<string, object>());
            if (terms) { start["gdrpUpdate"] = 1; start["accept_conditions"] = 1; }
            File.WriteAllText(this.prefs, JsonSerializer.Serialize(start));
            Runner = new Runner(new Settings { BackendUrl = backend ?? Url, PlayerPrefsPath = this.prefs, NoGyroscope = noGyro }, false);
            Runner.Start();
        }

        public string Do(params string[] commands)
        {
            string output = "";
            foreach (var c in commands) output += Runner.Execute(c);
            return output;
        }

        public string Screen => Runner.Execute("screen");
        public string Scene => SceneManager.GetActiveScene().name;

        // Intro, HowTo's Start, then the main menu.
        public Game ToMainMenu()
        {
            Do("wait 5", "click startButton", "wait 2.5");
            Assert.Equal("MainMenu", Scene);
            return this;
        }

        // Another scene after the kit's kept objects came alive in Intro.
        public Game Open(string scene)
        {
            Do("wait 0.5");
            SceneManager.LoadScene(scene);
            Do("wait 2");
            return this;
        }

        public static Dictionary<string, object> Prefs(params (string, object)[] values) => values.ToDictionary(v => v.Item1, v => v.Item2);

        // A registered account straight from the backend: its hash.
        public static string NewAccount(string email, string password = "secret1", string username = "Racer")
            => Call("remote.Register", "registerByEmail", new { email, password, username })["hash"].GetString();

        public static Dictionary<string, JsonElement> Call(string cls, string method, object args)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
                { ["class"] = cls, ["method"] = method, ["params"] = JsonSerializer.Serialize(args) });
            var text = http.PostAsync(Url + "/php/Remoting.php", form).Result.Content.ReadAsStringAsync().Result;
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text);
        }

        public static string Get(string url) => http.GetStringAsync(url).Result;

        public static string Email() => "racer" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.test";

        public void Dispose()
        {
            Host.Reset();
            File.Delete(prefs);
        }
    }
}
