using System.Linq;
using DradaFen;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class LevelTests
    {
        static Game ToLevelZero(string hash)
        {
            var g = new Game(prefs: Prefs(("hash", hash))).ToMainMenu();
            g.Do("click playButton", "wait 2.5");
            Assert.Equal("Level-00", g.Scene);
            return g;
        }

        [Fact]
        public void LevelZeroSessionRecordsTheBestTime()
        {
            var hash = NewAccount(Email(), username: "Chrono");
            using var g = ToLevelZero(hash);
            Assert.Contains("Text bestTimeField: 00:00:00", g.Screen);
            g.Do("click startSessionButton", "wait 2");
            Assert.Matches(@"Text currentTimeField: 00:0[12]:\d\d", g.Screen);
            g.Do("click stopSessionButton", "wait 0.5");
            Assert.Contains("Text messageLabel: NICE RIDE!", g.Screen);
            int best = PlayerPrefs.GetInt("scoreL0");
            Assert.InRange(best, 1900, 2100);
            var board = Call("remote.Leaderboard", "getLeaderboardByLevel", new { level = 0, max = 30, hash });
            Assert.True(board["rank"].GetInt32() >= 1);
            g.Do("wait 6");
            Assert.Equal("MainMenu", g.Scene);
        }

        [Fact]
        public void LevelZeroTimeLimitAndRefusedSession()
        {
            var hash = NewAccount(Email());
            using (var g = ToLevelZero(hash))
            {
                Object.FindObjectOfType<LevelView>().timeLimit = 1.5f;
                g.Do("click startSessionButton", "wait 2");
                Assert.Contains("Text messageLabel: TIME'S UP", g.Screen);
                Assert.Contains("Text currentTimeField: 00:01:50", g.Screen);
                g.Open("Level-00"); // the cardboard device is loaded already
                Assert.Contains("Button startSessionButton", g.Screen);
            }
            using (var g = ToLevelZero(hash))
            {
                Call("remote.Authenticate", "deleteAccount", new { hash });
                g.Do("click startSessionButton", "wait 0.5");
                var screen = g.Screen;
                Assert.Contains(LabelManager.GetLabel("error_session_nouser"), screen);
                Assert.Contains("Button startSessionButton", screen);
                Assert.DoesNotContain("stopSessionButton", screen);
            }
        }

        static Game ToRace(int level = 1)
        {
            var g = new Game(prefs: Prefs(("lastLevel", level))).ToMainMenu();
            g.Do("click playButton", "wait 2.5");
            Assert.Equal("Level-0" + level, g.Scene);
            return g;
        }

        // Intro panel, the start by gaze, the countdown, then out of the station along the first straight.
        static void Launch(Game g)
        {
            g.Do("wait 6");
            Assert.Contains("GazeButton startRaceBtn: START", g.Screen);
            g.Do("look startRaceBtn", "wait 2");
            Assert.Contains("Text driveinSignLabel: " + LabelManager.GetLabel("game_start_msg_getready"), g.Screen);
            g.Do("look wp1", "wait 15");
            Assert.Equal(GameState.IN_RACE, GameManager.Instance.CurrentState);
        }

        [Fact]
        public void RaceFromIntroPanelToEndPanel()
        {
            using var g = ToRace();
            var sounds = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, trace, type) => sounds.Add(text);
            Application.logMessageReceived += log;
            try
            {
                g.Do("wait 6");
                var screen = g.Screen;
                Assert.Contains("Text openingLevelNameTx: VESTA", screen);
                Assert.Contains("Text openingBestTimeDisplayTx: -- : -- : --", screen);
                Launch(g);
                Assert.True(GameObject.Find("ring1") == null);
                Assert.Matches(@"Text timeDisplay: 00:\d\d:\d\d", g.Screen);
                Assert.Matches(@"Text distanceDisplay: 0\.\d\d KM", g.Screen);
                var asteroid = GameObject.Find("Asteroid");
                g.Do("wait 3", "look wp2", "wait 3", "look wp3", "wait 3", "look wp4", "wait 4", "look Asteroid", "wait 3");
                Assert.Equal(20, asteroid.layer);
                Assert.Contains("Sound: asteroid_impact", sounds);
                g.Do("look wp4", "wait 2", "look wp5", "wait 3", "look wp0", "wait 7");
                Assert.Equal(GameState.BACK_TO_PITSTOP, GameManager.Instance.CurrentState);
                screen = g.Screen;
                Assert.Contains("Text statusText: " + LabelManager.GetLabel("game_end_gameover_achievedgoal").ToUpper(), screen);
                int best = PlayerPrefs.GetInt("scoreL1");
                Assert.Equal(best, (int)(GameManager.Instance.ElaspedTime * 1000));
                Assert.Contains("Text scoreText: " + TimeUtils.ConvertTime(best / 1000f), screen);
                g.Do("wait 2");
                Assert.Contains("Sound: foodbot1", sounds);
                g.Do("look changeLevelBtn", "wait 3");
                Assert.Equal("VRLevelSelector", g.Scene);
            }
            finally { Application.logMessageReceived -= log; }
        }

        [Fact]
        public void WrongDirectionDisqualifiesAndRestartReloads()
        {
            using var g = ToRace();
            Launch(g);
            g.Do("look 180 0", "wait 1");
            Assert.Contains("Text driftDisplay: WRONG DIRECTION !", g.Screen);
            g.Do("wait 7");
            var screen = g.Screen;
            Assert.Contains("Text statusText: " + LabelManager.GetLabel("game_end_gameover_disqualified").ToUpper(), screen);
            Assert.Contains("Text scoreText: " + LabelManager.GetLabel("game_end_novalidtime").ToUpper(), screen);
            Assert.Equal(0, PlayerPrefs.GetInt("scoreL1"));
            g.Do("look restartBtn", "wait 3");
            Assert.Equal("Level-01", g.Scene);
            Assert.Equal(GameState.INTRO, GameManager.Instance.CurrentState);
        }

        [Fact]
        public void DriftingIsLostInSpaceAndBackToReality()
        {
            using var g = ToRace();
            Launch(g);
            g.Do("look -60 0", "wait 3.5");
            Assert.Contains("Text driftDisplay: DRIFTING DETECTED !", g.Screen);
            g.Do("wait 5");
            Assert.Contains("Text statusText: " + LabelManager.GetLabel("game_end_gameover_lostinspace").ToUpper(), g.Screen);
            g.Do("look backToReality", "wait 3");
            Assert.Equal("MainMenu", g.Scene);
        }

        [Fact]
        public void VRSelectorShowsPlanetsLocksAndStartsALevel()
        {
            using var g = new Game(prefs: Prefs(("scoreL2", 61500))).Open("VRLevelSelector");
            g.Do("look Zenith", "wait 1.5");
            var screen = g.Screen;
            Assert.Contains("Text planetTitleTx: ZENITH", screen);
            Assert.Contains("Image lockIcon: locked", screen);
            Assert.Contains("GazeButton startLevelBtn: START (disabled)", screen);
            g.Do("look startLevelBtn", "wait 3");
            Assert.Equal("VRLevelSelector", g.Scene);
            g.Do("look Orion", "wait 1.5");
            Assert.Contains("Text bestTimeTx: 01:01:50", g.Screen);
            g.Do("look startLevelBtn", "wait 1.7", "look 0 80", "wait 2"); // the gaze leaves the planet while the screen fades
            Assert.Equal("Level-02", g.Scene);
            g.Open("VRLevelSelector").Do("look Kepler", "wait 1.5", "look backToRBtn", "wait 3");
            Assert.Equal("MainMenu", g.Scene);
        }

        [Fact]
        public void TrackIsResampledWithMeshColliderAndLaunchLights()
        {
            using var g = ToRace();
            var path = Object.FindObjectOfType<CurvePath>();
            var points = path.wpointsReparametrized;
            Assert.InRange(path.trackLength, 320f, 340f); // the waypoints' polygon is 320 long
            for (int i = 1; i < points.Length; i++)
                Assert.InRange(points[i].distFromOrigin - points[i - 1].distFromOrigin, 0.5f, 1.5f); // one point each 0.5 of arc, in steps of t
            Assert.InRange(path.trackLength - points[points.Length - 1].distFromOrigin, 0f, 1f);
            Assert.True(Vector3.Dot(points[0].forward, points[1].forward) > 0.9f);
            var nearest = path.GetNearestPointOnCurve(new Vector3(3, 0, 40));
            Assert.InRange(nearest.position.z, 39f, 41f);
            Assert.True(Vector3.Dot(nearest.forward, Vector3.forward) > 0.9f);
            g.Do("wait 1");
            Assert.NotEmpty(path.GetComponent<MeshFilter>().sharedMesh.vertices);
            Assert.NotEmpty(path.GetComponent<MeshCollider>().sharedMesh.triangles);
            int lights = path.wpoints[0].reparametrizedPoints.Length + path.wpoints[1].reparametrizedPoints.Length;
            Assert.Equal(2 * lights, Object.FindObjectOfType<LaunchLights>().GetComponent<ParticleSystem>().particleCount);
        }

        [Fact]
        public void SceneryMovesAndTheShuttleLeavesBeforeTheRace()
        {
            using var g = ToRace();
            var shuttle = Object.FindObjectOfType<StationSpaceship>();
            var asteroid = GameObject.Find("Asteroid").transform.rotation;
            var planet = GameObject.Find("Vesta").transform.rotation;
            var from = shuttle.transform.position;
            g.Do("wait 10");
            Assert.True(Vector3.Distance(from, shuttle.transform.position) > 10);
            Assert.NotEqual(asteroid, GameObject.Find("Asteroid").transform.rotation);
            Assert.NotEqual(planet, GameObject.Find("Vesta").transform.rotation);
            Assert.NotEmpty(Object.FindObjectsOfType<AtmosphericSpaceship>());
            g.Do("look startRaceBtn", "wait 2");
            Assert.False(shuttle.gameObject.activeSelf);
        }
    }
}
