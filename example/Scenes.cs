using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DradaFen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Mode = DradaFen.LabelComponent.ComponentType;

namespace Example
{
    // The game's scenes, built from the host's side: the GameObjects, components and field values each scene holds.
    public static class Scenes
    {
        public static readonly string[] PlanetNames = { "Kepler", "Vesta", "Orion", "Titan", "Nova", "Helix", "Draco", "Lyra", "Zenith" };
        public const int UnavailablePlanet = 5;
        public const int GazeLayer = 5, PlanetLayer = 8, AsteroidLayer = 9, PlayerLayer = 10;
        // The race track: a closed loop of 60-degree turns; the station (start and landing) is wp0, the first straight runs along +z.
        public static readonly Vector3[] Track = { V(0, 0, 0), V(0, 0, 100), V(26, 0, 115), V(52, 0, 100), V(52, 0, 0), V(26, 0, -15) };

        static Settings settings;
        static readonly List<GameObject> built = new List<GameObject>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Assembly game = typeof(IntroView).Assembly;

        public static void Register(Settings s)
        {
            settings = s;
            prefabs.Clear();
            Scene("Intro", Intro);
            Scene("HowTo", HowTo);
            Scene("MainMenu", MainMenu);
            Scene("Register", Registration);
            Scene("VRLevelSelector", VRLevelSelector);
            Scene("Level-00", Level00);
            for (int i = 1; i <= 8; i++) { int level = i; Scene("Level-0" + level, () => Race(level)); }
        }

        static void Scene(string name, Action build) => Host.RegisterScene(name, () =>
        {
            built.Clear();
            build();
            for (int i = 0; i < built.Count; i++) // grows while it is filled
                foreach (var c in built[i].GetComponents<MonoBehaviour>()) Fill(c);
            built.Clear();
        });

        // ---------------- scenes ----------------

        static void Intro()
        {
            MainCamera();
            Attach<IntroView>(Canvas("Canvas"));
            // What the kit keeps across scenes (each one's Awake destroys the copy when Intro is loaded again).
            Attach<LabelManager>(Go("LabelManager"));

            var alert = Attach<Alert>(Canvas("Alert"));
            alert.component = Go("component", alert.transform, true);
            alert.component.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            alert.panel = Rect(Go("panel", alert.component.transform, true));
            alert.label = Label("label", alert.panel, "");
            alert.buttons = Go("buttons", alert.panel, true);
            alert.okButton = Btn("okButton", alert.buttons.transform, "OK");
            alert.cancelButton = Btn("cancelButton", alert.buttons.transform, "Cancel");
            alert.termsLink = Btn("termsLink", alert.panel, "");
            alert.readTerms = alert.termsLink.GetComponentInChildren<Text>();
            alert.termsAcceptMsg = Label("termsAcceptMsg", alert.panel, "");
            alert.termsAcceptToggle = Btn("termsAcceptToggle", alert.panel, "");
            var toggle = alert.termsAcceptToggle.gameObject.AddComponent<CustomToggle>();
            toggle.button = alert.termsAcceptToggle;
            toggle.sprites = new[] { Sprite("checked"), Sprite("unchecked") }; // YES is preselected: the first click says NO
            alert.termsAcceptToggle.image.sprite = toggle.sprites[0];
            alert.termsYesLabel = Label("termsYesLabel", alert.termsAcceptToggle.transform, "");
            alert.termsNoLabel = Label("termsNoLabel", alert.termsAcceptToggle.transform, "");

            var kit = Attach<RegisterKit>(Go("RegisterKit"));
            kit.rootURL = settings.BackendUrl;
            var ints = new[] { "validated", "unlocked", "suspended" }.Concat(Enumerable.Range(0, 9).Select(i => "scoreL" + i));
            kit.playerPrefs = new[] { "username", "email", "picture", "secretcode", "accounttype" }
                .Select(k => new RegisterKitDataNode { type = RegisterKitDataNode.Type.String, value = k })
                .Concat(ints.Select(k => new RegisterKitDataNode { type = RegisterKitDataNode.Type.Int, value = k })).ToArray();
            Attach<Remoting>(Go("Remoting", kit.transform));
            Attach<FBConnect>(Go("FBConnect", kit.transform)).graphURL = settings.BackendUrl + "/graph/";

            var console = Attach<DradaFen.Console>(Canvas("Console"));
            console.scrollRect = Add<ScrollRect>("scrollRect", console.transform);
            console.debugField = Label("debugField", console.scrollRect.content, "");

            var sounds = Attach<SoundPoolManager>(Go("SoundPoolManager"));
            sounds.clips = new[] { "openPanel", "countdown", "countdown_getready", "countdown_1", "countdown_2", "countdown_3",
                "countdown_go", "boom_go", "asteroid_impact", "foodbot1" }.Select(n => AudioClip.Create(n, 44100, 1, 44100, false)).ToArray();
        }

        static void HowTo()
        {
            MainCamera();
            var view = Attach<HowtoView>(Canvas("Canvas"));
            view.swipePanel = Rect(Go("swipePanel", view.transform, true));
            view.indicatorSteps = new[] { Sprite("page1"), Sprite("page2"), Sprite("page3") };
            view.indicator = Add<Image>("indicator", view.transform);
            view.indicator.sprite = view.indicatorSteps[0];
            view.startButton = Btn("startButton", view.transform, "", "label_start");
        }

        static void MainMenu()
        {
            MainCamera(null, V(0, 0, -10));
            var view = Attach<MainMenuView>(Canvas("Canvas"));
            var nav = (view.menuNav = Go("menuNav", view.transform, true)).transform;
            view.levelScoreField = Label("levelScoreField", nav, "");
            view.prevPlanetButton = Btn("prevPlanetButton", nav, "<");
            view.playButton = Btn("playButton", nav, "", "label_play");
            view.nextPlanetButton = Btn("nextPlanetButton", nav, ">");
            view.leaderboardButton = Btn("leaderboardButton", nav, "", "label_leaderboard");
            view.settingsButton = Btn("settingsButton", nav, "", "label_settings");
            view.lockIcon = Add<LockIcon>("lockIcon", nav);
            view.lockIcon.component = Add<Image>("lock", view.lockIcon.transform);
            view.lockIcon.lockedTexture = Sprite("locked");
            view.lockIcon.unlockTexture = Sprite("unlock");

            view.planetNav = Attach<PlanetNav>(Go("PlanetNav"));
            view.planetNav.planets = Enumerable.Range(0, 9).Select(i => new PlanetNavItem
            {
                planetName = PlanetNames[i],
                prefab = Prefab("planet" + i, () => { var p = Go(PlanetNames[i]); Label("planetName", p.transform, PlanetNames[i]); return p; }),
                mode = i < 3 ? PlanetNavItemMode.Free : i < 6 ? PlanetNavItemMode.NeedRegister : PlanetNavItemMode.Locked,
                available = i != UnavailablePlanet,
            }).ToArray();

            view.playerInfoPanel = Add<PlayerInfoPanel>("playerInfoPanel", view.transform);
            var board = view.leaderBoard = Add<LeaderBoard>("leaderBoard", view.transform);
            board.component = Go("component", board.transform, true);
            Label("title", board.component.transform, "", "label_leaderboard");
            board.content = Go("content", board.component.transform, true);
            board.backButton = Btn("leaderboardBackButton", board.component.transform, "", "label_back");
            GameObject Row(string name) => Prefab(name, () => { var r = Go(name, null, true); Fill(r.AddComponent<LeaderBoardRow>()); return r; });
            board.rowPrefab = Row("row");
            board.rowfirstPrefab = Row("rowFirst");
            board.rowUserPrefab = Row("rowUser");
            board.rowEmptyPrefab = Prefab("rowEmpty", () => Go("rowEmpty", null, true));

            var code = view.secretCodePanel = Add<SecretCodePanel>("secretCodePanel", view.transform);
            code.component = Go("component", code.transform, true);
            Label("title", code.component.transform, "", "label_secretcode");
            code.codeField = Input("codeField", code.component.transform, "label_secretcode_placeholder");
            code.okButton = Btn("codeOkButton", code.component.transform, "", "label_ok");
            code.cancelButton = Btn("codeCancelButton", code.component.transform, "", "label_cancel");

            var settingsPanel = view.settingsPanel = Add<SettingsPanel>("settingsPanel", view.transform);
            settingsPanel.component = Go("component", settingsPanel.transform, true);
            settingsPanel.signInButton = Btn("signInButton", settingsPanel.component.transform, "", "label_signin");
            settingsPanel.howToButton = Btn("howToButton", settingsPanel.component.transform, "", "label_howto");
            settingsPanel.closeButton = Btn("closeButton", settingsPanel.component.transform, "", "label_close");
        }

        static void Registration()
        {
            MainCamera();
            var view = Attach<RegisterView>(Canvas("Canvas"));
            var form = view.form = Add<RegistrationForm>("RegistrationForm", view.transform);
            var tip = Go("toolTip", form.transform, true); // shared by the three forms' validations
            Label("toolTipText", tip.transform, "");
            tip.SetActive(false);
            form.registerForm = new RegisterForm { toolTip = tip };
            Fill(form); // loginPanel.*, loginForm.*, lostPasswordForm.*, registerForm.* (nested fields are named owner.field)

            var login = form.loginPanel;
            Labels(login.fbButton, "label_login_facebook", login.emailButton, "label_login_email", login.cancelButton, "label_cancel");
            var lf = form.loginForm;
            Labels(lf.emailField, "label_email", lf.passwordField, "label_password", lf.submitButton, "label_signin",
                lf.registerButton, "label_register", lf.lostPasswordButton, "label_lostpassword", lf.backButton, "label_back");
            var lp = form.lostPasswordForm;
            Labels(lp.emailField, "label_email", lp.submitButton, "label_submit", lp.backButton, "label_back");
            var rf = form.registerForm;
            Labels(rf.takePictureButton, "label_picture_take", rf.selectPictureButton, "label_picture_select",
                rf.submitButton, "label_submit", rf.backButton, "label_back");
            var panel = rf.pictureField.transform.parent;
            FormField Field(string db, string tooltip, FormValidation.Condition condition, int minChars = 0) => new FormField
            {
                field = Input("registerForm." + db + "Field", panel, "label_" + db).gameObject,
                DBField = db, tooltip = tooltip, condition = condition, minChars = minChars,
            };
            rf.fields = new[]
            {
                Field("username", "label_fieldrequired", FormValidation.Condition.Empty),
                Field("email", "label_email_invalid", FormValidation.Condition.Email),
                Field("password", "label_minchar", FormValidation.Condition.MinChar, 6),
                new FormField { field = rf.pictureField.gameObject, DBField = "picture" },
            };
            foreach (var b in new[] { rf.takePictureButton, rf.selectPictureButton, rf.submitButton, rf.backButton }) b.transform.SetAsLastSibling();
            form.facebookFields = new[] { ("email", "email"), ("name", "username"), ("picture", "picture") }
                .Select(f => new FBFormField { facebookField = f.Item1, databaseField = f.Item2 }).ToArray();
        }

        static void Level00()
        {
            MainCamera();
            var view = Attach<LevelView>(Canvas("Canvas"));
            view.level = 0;
            view.cube = Go("cube").transform;
            view.startSessionButton = Btn("startSessionButton", view.transform, "", "label_start");
            view.stopSessionButton = Btn("stopSessionButton", view.transform, "STOP");
        }

        // Nine planets around the head; looking at one shows its panel, whose buttons lie in front of the planet's disc.
        static void VRLevelSelector()
        {
            var cam = MainCamera();
            cam.gameObject.AddComponent<GazeController>().gazeMask = 1 << PlanetLayer;
            var view = Attach<VRLevelSelectorViewController>(Canvas("Canvas"));
            view.gazeSubComponentMask = 1 << GazeLayer;
            view.planets = Go("planets");
            for (int i = 0; i < 9; i++)
            {
                var planet = Attach<UINavPlanet>(Go(PlanetNames[i], view.planets.transform));
                planet.planetName = PlanetNames[i];
                planet.levelId = i;
                planet.gameObject.layer = PlanetLayer;
                planet.gameObject.AddComponent<SphereCollider>().radius = 12;
            }
            var ui = (view.worldUI = Attach<Canvas>(Go("worldUI", null, true))).transform;
            view.planetTitleTx = Label("planetTitleTx", ui, "", null, V(0, 6, 20));
            view.bestTimeTitle = Label("bestTimeTitle", ui, "", "label_besttime", V(0, 4.5f, 20));
            view.bestTimeTx = Label("bestTimeTx", ui, "", null, V(0, 3, 20));
            view.lockIcon = Add<Image>("lockIcon", ui);
            view.lockIcon.sprite = Sprite("locked");
            view.lockIcon.transform.localPosition = V(0, 0, 20);
            view.startLevelBtn = GazeBtn("startLevelBtn", ui, "START", V(-2.5f, -2.5f, 20));
            view.backToRBtn = GazeBtn("backToRBtn", ui, "BACK TO REALITY", V(2.5f, -2.5f, 20));
        }

        // A race: the station at wp0 on a long first straight, rings, an asteroid beside the back straight,
        // the arrival trigger on the last leg and the landing target at the station.
        static void Race(int level)
        {
            var gm = Go("GameManager"); // made first: its Awake sets GameManager.Instance before the others wake
            gm.AddComponent<GameManager>();
            var players = gm.AddComponent<PlayerManager>();
            var levels = gm.AddComponent<LevelManager>();

            var track = Go("Track");
            track.AddComponent<LineRenderer>();
            for (int i = 0; i < Track.Length; i++) Attach<NavWaypoint>(Go("wp" + i, track.transform)).transform.position = Track[i];
            Attach<CurvePath>(track);
            Attach<CurveMeshifizer>(track);
            Attach<LaunchLights>(Attach<ParticleSystem>(Go("LaunchLights")).gameObject);
            for (int i = 0; i < 2; i++)
            {
                var ring = Attach<BaseRing>(Go("ring" + (i + 1)));
                ring.transform.position = V(52 * i, 0, 50);
                ring.transform.forward = V(0, 0, 1 - 2 * i);
                Trigger(ring.gameObject.AddComponent<SphereCollider>()).radius = 4;
            }
            var exit = Trigger(Attach<SpaceDriveInTrigger>(Go("StationExit")).gameObject.AddComponent<BoxCollider>());
            exit.transform.position = V(0, 0, 5);
            exit.size = V(12, 12, 30);
            var arrival = Trigger(Attach<StationTriggerArrivalSlowDown>(Go("StationArrival")).gameObject.AddComponent<BoxCollider>());
            arrival.transform.position = V(13, 0, -7.5f);
            arrival.size = V(10, 10, 10);
            Attach<LandingTarget>(Go("LandingTarget"));

            var asteroid = Attach<RotatingAsteroid>(Go("Asteroid"));
            asteroid.gameObject.layer = AsteroidLayer;
            asteroid.transform.position = V(59, 0, 25);
            asteroid.gameObject.AddComponent<Rigidbody>().useGravity = false;
            asteroid.gameObject.AddComponent<SphereCollider>().radius = 2;

            var player = Attach<FPSPlayerController>(Go("Player"));
            player.gameObject.layer = PlayerLayer;
            var body = player.gameObject.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            player.gameObject.AddComponent<SphereCollider>().radius = 1;
            player.BoostFriction = 0.99f;
            player.speedParticleDebris = Add<ParticleSystem>("speedParticleDebris", player.transform);
            player.idleDebris = Add<ParticleSystem>("idleDebris", player.transform);
            var cam = MainCamera(player.transform);
            cam.gameObject.AddComponent<GazeController>().gazeMask = 1 << GazeLayer;
            Attach<FoodBot>(Go("FoodBot", player.transform));

            var start = Go("StartingBlocksPosition").transform;
            var orbit = Go("OrbitingDriveinPosition").transform;
            orbit.position = V(-30, 10, -25);
            orbit.LookAt(start.position);

            var hud = Attach<PlayerHudViewController>(Go("HUD", cam.transform, true));
            hud.transform.localPosition = V(0, 0, 2);
            hud.holoHudCanvasGrp = Add<CanvasGroup>("holoHud", hud.transform);
            var holo = hud.holoHudCanvasGrp.transform;
            hud.timeDisplay = Label("timeDisplay", holo, "");
            hud.distanceDisplay = Label("distanceDisplay", holo, "");
            hud.alertDisplay = Label("alertDisplay", holo, "");
            hud.driftDisplay = Label("driftDisplay", holo, "");
            hud.ringAlert = Rect(Go("ringAlert", hud.transform, true));
            hud.ringAlert.gameObject.AddComponent<CanvasGroup>();
            Label("ringAlertText", hud.ringAlert, "BOOST!");
            Attach<FullScreenUIViewController>(Go("FullScreenUI", cam.transform, true));
            var sign = Attach<DriveinSignViewController>(Go("DriveinSign", null, true));
            sign.transform.position = V(0, 4, 16);
            sign.label = Label("driveinSignLabel", sign.transform, "");

            var outUi = Attach<OutGameUIViewController>(Go("OutGameUI"));
            var intro = Panel("introUICanvas", outUi.transform, V(0, 0, 8), Quaternion.identity);
            outUi.introUICanvas = intro;
            outUi.openingLevelNameTx = Label("openingLevelNameTx", intro, "", null, V(0, 2.5f, 0));
            outUi.openingYourBestTimeLabelTx = Label("openingYourBestTimeLabelTx", intro, "", "label_besttime", V(0, 1.5f, 0));
            outUi.openingBestTimeDisplayTx = Label("openingBestTimeDisplayTx", intro, "", null, V(0, 0.5f, 0));
            outUi.startRaceBtn = GazeBtn("startRaceBtn", intro, "START", V(0, -1.5f, 0));
            var end = Panel("endUICanvas", outUi.transform, orbit.position + orbit.forward * 8, orbit.rotation);
            outUi.endUICanvas = end;
            outUi.statusText = Label("statusText", end, "", null, V(0, 2, 0));
            outUi.scoreText = Label("scoreText", end, "", null, V(0, 1, 0));
            outUi.restartBtn = GazeBtn("restartBtn", end, "RESTART", V(-3.5f, -1.5f, 0));
            outUi.changeLevelBtn = GazeBtn("changeLevelBtn", end, "CHANGE LEVEL", V(0, -1.5f, 0));
            outUi.backToReality = GazeBtn("backToReality", end, "BACK TO REALITY", V(3.5f, -1.5f, 0));

            Attach<StationSpaceship>(Go("StationSpaceship"));
            var spawner = Attach<FarAwaySpaceshipsSpawner>(Go("SpaceshipSpawner"));
            spawner.transform.position = V(26, -40, 50);
            spawner.spaceShipPrefabPool = new List<AtmosphericSpaceship> { Prefab("ship", () =>
            {
                var ship = Go("AtmosphericSpaceship").AddComponent<AtmosphericSpaceship>();
                ship.distance = 300;
                ship.speed = 0.05f;
                return ship.gameObject;
            }).GetComponent<AtmosphericSpaceship>() };
            Attach<LevitatingActor>(Go("LevitatingActor")).transform.position = V(8, 2, 10);
            Attach<DrivinTopLogo>(Go("DrivinTopLogo")).transform.position = V(0, 8, 20);
            var planet = Attach<BasePlanet>(Go(PlanetNames[level]));
            planet.transform.position = V(150, -60, 300);
            planet.transform.localScale = Vector3.one * 80;

            // The managers' references to the player, track and landing target are the scene's only ones (filled).
            players.startingBlocksPosition = start;
            players.orbitingDriveinPosition = orbit;
            levels.levelName = PlanetNames[level];
            levels.levelId = level;
            levels.arrivalSpeed = 5;
            levels.driftDistance = 20;
        }

        // ---------------- building blocks ----------------

        static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

        static GameObject Go(string name, Transform parent = null, bool ui = false)
        {
            var go = ui || parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            built.Add(go);
            return go;
        }

        static RectTransform Rect(GameObject go) => (RectTransform)go.transform;
        static T Attach<T>(GameObject go) where T : Component => (T)Attach(go, typeof(T));
        static T Add<T>(string name, Transform parent) where T : Component => Attach<T>(Go(name, parent, IsUi(typeof(T))));

        static bool IsUi(Type t) => typeof(UIBehaviour).IsAssignableFrom(t) || t == typeof(CanvasGroup) || t == typeof(Canvas) || t == typeof(GazeButton);

        // Adds a component with the parts the game expects on it (a button's "Text", an input field's "Placeholder"...).
        static Component Attach(GameObject go, Type type)
        {
            var c = go.GetComponent(type) ?? go.AddComponent(type);
            switch (c)
            {
                case Button b:
                    b.targetGraphic = go.GetComponent<Image>() ?? go.AddComponent<Image>();
                    if (go.transform.Find("Text") == null) Label("Text", go.transform, "");
                    break;
                case InputField f:
                    f.targetGraphic = go.GetComponent<Image>() ?? go.AddComponent<Image>();
                    f.placeholder = Label("Placeholder", go.transform, "");
                    f.textComponent = Label("Text", go.transform, "");
                    break;
                case Dropdown d:
                    d.captionText = Label("Label", go.transform, "");
                    break;
                case ScrollRect s:
                    s.content = Rect(Go("content", go.transform, true));
                    break;
                case ParticleSystem _:
                    go.AddComponent<ParticleSystemRenderer>();
                    break;
            }
            return c;
        }

        static GameObject Canvas(string name) => Attach<Canvas>(Go(name, null, true)).gameObject;

        static Camera MainCamera(Transform parent = null, Vector3 position = default)
        {
            var cam = Attach<Camera>(Go("Main Camera", parent));
            cam.tag = "MainCamera";
            cam.transform.localPosition = position;
            return cam;
        }

        static Sprite Sprite(string name) => new Sprite { name = name };

        static Text Label(string name, Transform parent, string text, string labelId = null, Vector3 position = default)
        {
            var t = Add<Text>(name, parent);
            t.text = text;
            t.transform.localPosition = position;
            if (labelId != null) AddLabel(t, Mode.Text, labelId);
            return t;
        }

        static Button Btn(string name, Transform parent, string text, string labelId = null)
        {
            var b = Add<Button>(name, parent);
            b.GetComponentInChildren<Text>().text = text;
            if (labelId != null) AddLabel(b, Mode.Button, labelId);
            return b;
        }

        static InputField Input(string name, Transform parent, string placeholderId)
        {
            var f = Add<InputField>(name, parent);
            AddLabel(f, Mode.InputField, placeholderId);
            return f;
        }

        static void AddLabel(Component c, Mode type, string id)
        {
            var label = c.gameObject.AddComponent<LabelComponent>();
            label.type = type;
            label.labelManagerId = id;
        }

        // LabelComponents for pairs of (button or input field, label id).
        static void Labels(params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                AddLabel((Component)pairs[i], pairs[i] is InputField ? Mode.InputField : Mode.Button, (string)pairs[i + 1]);
        }

        // A world-space gaze button: a collider on the gaze layer, a canvas group and its label.
        static GazeButton GazeBtn(string name, Transform parent, string text, Vector3 position)
        {
            var b = Add<GazeButton>(name, parent);
            b.canvasGrp = b.gameObject.AddComponent<CanvasGroup>();
            b.gameObject.layer = GazeLayer;
            b.gameObject.AddComponent<BoxCollider>().size = V(3, 1, 0.5f);
            b.transform.localPosition = position;
            Label("Text", b.transform, text);
            return b;
        }

        static RectTransform Panel(string name, Transform parent, Vector3 position, Quaternion rotation)
        {
            var panel = Rect(Go(name, parent, true));
            panel.gameObject.AddComponent<CanvasGroup>();
            panel.position = position;
            panel.rotation = rotation;
            return panel;
        }

        static T Trigger<T>(T collider) where T : Collider
        {
            collider.isTrigger = true;
            return collider;
        }

        // Prefabs are made once per start (Host.MakePrefab keeps them across loads).
        static GameObject Prefab(string key, Func<GameObject> make)
        {
            if (!prefabs.TryGetValue(key, out var prefab) || prefab == null)
                prefabs[key] = prefab = Host.MakePrefab(make());
            return prefab;
        }

        // ---------------- the generic filler ----------------
        // For every unset serialized field of a game component: object fields get a child named after the field
        // (a game component that the scene holds once is referred to instead), strings, arrays and lists get empty
        // values, art gets a blank asset, and [Serializable] plain objects are made and filled in the same way
        // (children named owner.field). Fields called component, form or panel hold the children that follow.
        static void Fill(Component c) => Fill(c, c.transform, "", false);

        static void Fill(object target, Transform parent, string prefix, bool nested)
        {
            var fields = new List<FieldInfo>();
            for (var t = target.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            foreach (var f in fields.OrderBy(f => IsContainer(f) ? 0 : 1))
            {
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (type == typeof(string)) { if (value == null) f.SetValue(target, ""); }
                else if (type.IsArray) { if (value == null) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0)); }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) { if (value == null) f.SetValue(target, Activator.CreateInstance(type)); }
                else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    var o = value as Object;
                    if (o == null && !type.IsAbstract)
                        f.SetValue(target, o = Existing(type, fields) ?? Create(type, prefix + f.Name, parent));
                    if (IsContainer(f) && o != null) parent = o is GameObject g ? g.transform : ((Component)o).transform;
                }
                else if (typeof(Object).IsAssignableFrom(type)) { if (value as Object == null) f.SetValue(target, Blank(type)); }
                else if (!nested && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly == game)
                {
                    if (value == null) f.SetValue(target, value = Activator.CreateInstance(type, true));
                    Fill(value, parent, f.Name + ".", true);
                }
            }
        }

        static bool IsContainer(FieldInfo f) => (f.Name == "component" || f.Name == "form" || f.Name == "panel")
            && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(RectTransform) || f.FieldType == typeof(Transform));

        // The scene's one instance of a game component, when the owner has a single field of that type.
        static Component Existing(Type type, List<FieldInfo> ownerFields)
        {
            if (type.Assembly != game || ownerFields.Count(f => f.FieldType == type) > 1) return null;
            return built.Where(g => g != null && !prefabs.ContainsValue(g.transform.root.gameObject))
                .Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        }

        static Object Create(Type type, string name, Transform parent)
        {
            var go = Go(name, parent, IsUi(type) || type == typeof(RectTransform));
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            return Attach(go, type);
        }

        static Object Blank(Type type)
        {
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2);
            var ctor = type.IsAbstract ? null : type.GetConstructor(Type.EmptyTypes);
            return ctor == null ? null : (Object)ctor.Invoke(null);
        }
    }
}
