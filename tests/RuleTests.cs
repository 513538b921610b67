using System.Collections;
using DradaFen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests
{
    // The rules the jobs rest on: best times, stored user data, form checks, labels, names, timers.
    public class RuleTests
    {
        [Fact]
        public void StopSessionKeepsOnlyABetterTime()
        {
            using var g = new Game();
            g.Do("wait 0.5");
            Hashtable answer = null;
            foreach (var (ms, best) in new[] { (50000, 50000), (60000, 50000), (0, 50000), (40000, 40000) })
            {
                RegisterKit.StopSession(3, ms, r => answer = r, r => answer = r);
                Assert.Equal(best, PlayerPrefs.GetInt("scoreL3"));
            }
            Assert.Equal("nocampaign", answer["status"]);
            Assert.Equal(40000, PlayerPrefs.GetInt("lastScore"));
        }

        [Fact]
        public void UserDataKeepsLocalTimesOverZeroAndUnknownHashClearsPrefs()
        {
            var hash = NewAccount(Email(), username: "Keeper");
            Call("remote.GameSession", "start", new { hash, level = 1 });
            Call("remote.GameSession", "stop", new { data = "1@" + hash + "#" + 70000.ToString("X") });
            using (var g = new Game(prefs: Prefs(("hash", hash), ("scoreL2", 5000))))
            {
                g.Do("wait 5.5"); // HowTo refreshes the user data
                Assert.Equal(5000, PlayerPrefs.GetInt("scoreL2"));
                Assert.Equal(70000, PlayerPrefs.GetInt("scoreL1"));
                Assert.Equal("Keeper", PlayerPrefs.GetString("username"));
            }
            using (var g = new Game(prefs: Prefs(("hash", "no-such-hash"), ("scoreL2", 5000), ("systemlanguage", "French"))))
            {
                g.Do("wait 5.5"); // HowTo refreshes the user data
                Assert.Equal(0, PlayerPrefs.GetInt("scoreL2"));
                Assert.Equal("", PlayerPrefs.GetString("hash"));
                Assert.Equal("French", PlayerPrefs.GetString("systemlanguage"));
                Assert.Equal("campaign", PlayerPrefs.GetString("gamemode"));
            }
        }

        [Fact]
        public void BackendDownShowsTheServiceAlertInMenuAndLeaderboard()
        {
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            int port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            using var g = new Game(prefs: Prefs(("hash", "some-hash"), ("validated", 1), ("gamemode", "campaign")), backend: "http://127.0.0.1:" + port);
            g.Do("wait 5", "click startButton", "wait 2.5");
            var service = LabelManager.GetLabel("error_service").Replace("\n", " | ");
            Assert.Contains("Text label: " + service, g.Screen);
            g.Do("click okButton", "wait 1", "click leaderboardButton", "wait 1.5");
            Assert.Contains("Text label: " + service, g.Screen);
            g.Do("click okButton", "wait 1.5");
            Assert.Contains("Button playButton", g.Screen);
            Assert.Equal("some-hash", PlayerPrefs.GetString("hash"));
        }

        [Fact]
        public void FormValidationCountsInvalidFieldsAndShowsTheFirstTip()
        {
            try
            {
                InputField Field(string text) { var f = new GameObject("f").AddComponent<InputField>(); f.text = text; return f; }
                var tip = new GameObject("tip");
                new GameObject("text").AddComponent<Text>().transform.SetParent(tip.transform);
                var v = new FormValidation { tooltip = tip, errorColor = Color.red, validColor = Color.white };
                var name = Field(" ");
                var mail = Field("pilot@space");
                var pass = Field("12345");
                v.AddInputField(name, "name?", FormValidation.Condition.Empty);
                v.AddInputField(mail, "mail?", FormValidation.Condition.Email);
                v.AddInputField(pass, "pass?", FormValidation.Condition.MinChar, 6);
                Assert.Equal(3, v.Check());
                Assert.True(tip.activeSelf);
                Assert.Equal("name?", tip.GetComponentInChildren<Text>().text);
                name.text = "Ada";
                mail.text = "pilot@space.test";
                Assert.Equal(1, v.Check());
                Assert.Equal("pass?", tip.GetComponentInChildren<Text>().text);
                pass.text = "123456";
                Assert.Equal(0, v.Check());
                Assert.False(tip.activeSelf);
            }
            finally { Host.Reset(); }
        }

        [Fact]
        public void LabelsFallBackToEnglishAndBreakLines()
        {
            using var g = new Game();
            g.Do("wait 0.5");
            Assert.Contains("\n", LabelManager.GetLabel("error_service"));
            Assert.Equal("", LabelManager.GetLabel("no_such_label"));
        }

        [Fact]
        public void LeetNamesAreStableAndFollowTheAmount()
        {
            Assert.Equal("Speed", LeetConverter.ToLeet("Speed", 0));
            Assert.Equal("5p33d", LeetConverter.ToLeet("Speed", 100));
            var some = LeetConverter.ToLeet("Supersonic Racer", 30);
            Assert.Equal(some, LeetConverter.ToLeet("Supersonic Racer", 30));
            Assert.NotEqual("Supersonic Racer", some);
            Assert.NotEqual(LeetConverter.ToLeet("Supersonic Racer", 100), some);
        }

        [Fact]
        public void GameTimerChronoTimesOut()
        {
            try
            {
                var timer = new GameObject("timer").AddComponent<GameTimer>();
                int timeouts = 0;
                float last = -1;
                timer.StartChrono(1f, () => timeouts++, t => last = t);
                for (int i = 0; i < 70; i++) Host.Step(1 / 60f);
                Assert.Equal(1, timeouts);
                Assert.True(last <= 0);
                Assert.False(timer.Started);
            }
            finally { Host.Reset(); }
        }
    }
}
