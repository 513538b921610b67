using DradaFen;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void IntroFadesThenOpensHowTo()
        {
            using var g = new Game();
            g.Do("wait 2.5");
            Assert.Equal("Intro", g.Scene);
            g.Do("wait 2.5");
            Assert.Equal("HowTo", g.Scene);
        }

        [Fact]
        public void HowToSwipesPagesWithinBothEnds()
        {
            using var g = new Game();
            g.Do("wait 5", "swipe -300", "wait 0.5");
            Assert.Contains("Image indicator: page2", g.Screen);
            g.Do("swipe -300", "swipe -300", "swipe 20", "wait 0.5");
            Assert.Contains("Image indicator: page3", g.Screen);
            g.Do("swipe 300", "swipe 300", "swipe 300", "wait 0.5");
            Assert.Contains("Image indicator: page1", g.Screen);
        }

        [Fact]
        public void HowToWithoutGyroscopeAlertsAndQuits()
        {
            using var g = new Game(noGyro: true);
            g.Do("wait 5");
            Assert.Contains("does not have a gyroscope", g.Screen);
            g.Do("click okButton");
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void StartAsksOnceForTheTerms()
        {
            using var g = new Game(terms: false);
            g.Do("wait 5", "click startButton", "wait 1");
            Assert.Contains("Text termsAcceptMsg: I accept", g.Screen);
            g.Do("click termsAcceptToggle");
            Assert.Contains("Button okButton: NEXT (disabled)", g.Screen);
            Assert.StartsWith("error: button okButton is not interactable", g.Do("click okButton"));
            Alert.Perform("Leave?", null); // a confirm over the terms left on 'no' can be answered
            Assert.DoesNotContain("(disabled)", g.Screen);
            g.Do("click okButton", "wait 1", "click startButton", "wait 1");
            g.Do("click termsAcceptToggle", "click okButton", "wait 2.5");
            Assert.Equal("MainMenu", g.Scene);
            Assert.Equal(1, PlayerPrefs.GetInt("accept_conditions"));
            g.Do("click settingsButton", "click howToButton", "wait 3", "click startButton", "wait 2.5");
            Assert.Equal("MainMenu", g.Scene);
        }

        [Fact]
        public void PlanetsWrapAroundAndAreRemembered()
        {
            using var g = new Game().ToMainMenu();
            Assert.Contains("Text planetName: Kepler", g.Screen);
            g.Do("click prevPlanetButton", "wait 1");
            Assert.Contains("Text planetName: Zenith", g.Screen);
            g.Do("swipe -300", "wait 1", "click nextPlanetButton", "wait 1");
            Assert.Contains("Text planetName: Vesta", g.Screen);
            g.Do("swipe 300", "wait 1", "swipe 300", "wait 1");
            Assert.Equal(8, PlayerPrefs.GetInt("lastLevel"));
            g.Do("click settingsButton", "click howToButton", "wait 3", "click startButton", "wait 2.5");
            Assert.Contains("Text planetName: Zenith", g.Screen);
        }

        [Fact]
        public void FreePlanetShowsBestTimeAndOpensItsLevel()
        {
            using var g = new Game(prefs: Prefs(("lastLevel", 2), ("scoreL2", 27380))).ToMainMenu();
            var screen = g.Screen;
            Assert.Contains("Text levelScoreField: YOUR BEST TIME : 00:27:38", screen);
            Assert.Contains("Button playButton: PLAY", screen);
            Assert.DoesNotContain("Image lock", screen);
            g.Do("click playButton", "wait 1.5");
            Assert.Equal("Level-02", g.Scene);
        }

        [Fact]
        public void PlayAsksWhatEachModeNeeds()
        {
            using var g = new Game(prefs: Prefs(("lastLevel", 3))).ToMainMenu();
            g.Do("click playButton");
            Assert.Contains("Finish the three previous planets", g.Screen);
            g.Do("click okButton", "wait 1");
            foreach (var l in new[] { 0, 1, 2, 3, 4, 5 }) PlayerPrefs.SetInt("scoreL" + l, 1000);
            g.Do("click playButton");
            Assert.Contains("Register to race on this planet.", g.Screen);
            g.Do("click cancelButton", "wait 1", "click nextPlanetButton", "wait 1", "click nextPlanetButton", "wait 1",
                "click nextPlanetButton", "wait 1", "click playButton");
            Assert.Contains("Text planetName: Draco", g.Screen);
            Assert.Contains("This planet needs a secret code.", g.Screen);
            g.Do("click okButton", "wait 1");
            Assert.Contains("InputField codeField", g.Screen);
            g.Do("click codeCancelButton", "wait 1", "click prevPlanetButton", "wait 1", "click prevPlanetButton", "wait 1",
                "click prevPlanetButton", "wait 1", "click playButton");
            g.Do("click okButton", "wait 2.5");
            Assert.Equal("Register", g.Scene);
        }

        [Fact]
        public void UnavailablePlanetOfAValidatedAccountSaysSo()
        {
            var hash = NewAccount(Email());
            using var g = new Game(prefs: Prefs(("hash", hash), ("lastLevel", 5), ("scoreL0", 1000), ("scoreL1", 1000), ("scoreL2", 1000))).ToMainMenu();
            g.Do("click playButton");
            Assert.Contains(LabelManager.GetLabel("level_notavailable"), g.Screen);
            g.Do("click okButton", "click prevPlanetButton", "wait 1", "click playButton", "wait 1.5");
            Assert.Equal("Level-04", g.Scene);
        }

        [Fact]
        public void SecretCodeIsRefusedAndCancelCloses()
        {
            using var g = new Game(prefs: Prefs(("lastLevel", 6), ("scoreL3", 1000), ("scoreL4", 1000), ("scoreL5", 1000))).ToMainMenu();
            g.Do("click playButton", "click okButton", "wait 1", "type codeField ABCD-1234", "click codeOkButton", "wait 0.5");
            Assert.Contains("Text messageField: " + LabelManager.GetLabel("error_secretcode"), g.Screen);
            Assert.Equal(0, PlayerPrefs.GetInt("unlocked"));
            Assert.Equal("", PlayerPrefs.GetString("secretcode"));
            g.Do("click codeCancelButton", "wait 0.5");
            Assert.DoesNotContain("codeField", g.Screen);
            Assert.Contains("Button playButton: UNLOCK", g.Screen);
        }

        [Fact]
        public void LeaderboardShowsRowsRankAndGoesBack()
        {
            var email = Email();
            var hash = NewAccount(email, username: "Speedy");
            var other = NewAccount(Email(), username: "Another");
            foreach (var (h, ms) in new[] { (other, 30000), (hash, 45000) })
            {
                Call("remote.GameSession", "start", new { hash = h, level = 0 });
                Call("remote.GameSession", "stop", new { data = "0@" + h + "#" + ms.ToString("X") });
            }
            using var g = new Game(prefs: Prefs(("hash", hash))).ToMainMenu();
            g.Do("click leaderboardButton", "wait 1.5");
            var screen = g.Screen;
            Assert.Contains("Text positionField: 001.", screen);
            Assert.Contains("Text usernameField: Anoth3r", screen);
            Assert.Contains("Text timeField: 00:45:00", screen);
            Assert.Contains("RANK", screen);
            Assert.DoesNotContain("Button playButton", screen);
            g.Do("click leaderboardBackButton", "wait 1.5");
            Assert.Contains("Button playButton: PLAY", g.Screen);
            Assert.DoesNotContain("positionField", g.Screen);
            g.Do("click leaderboardButton", "wait 1.5");
            Assert.Equal(screen, g.Screen); // no row doubled
        }

        [Fact]
        public void SettingsSignInOpensRegister()
        {
            using var g = new Game().ToMainMenu();
            g.Do("click settingsButton");
            Assert.Contains("Button howToButton", g.Screen);
            g.Do("click signInButton", "wait 1.5");
            Assert.Equal("Register", g.Scene);
        }

        [Fact]
        public void LabelsComeInTheSystemLanguageAndSwitch()
        {
            Host.Language = SystemLanguage.French;
            try
            {
                using var g = new Game().ToMainMenu();
                Assert.Contains("Button playButton: JOUER", g.Screen);
                Assert.Contains("Button settingsButton: SETTINGS", g.Screen); // no French text: English
                LabelManager.Switch(SystemLanguage.English);
                Assert.Contains("Button playButton: PLAY", g.Screen);
            }
            finally { Host.Language = SystemLanguage.English; }
        }

        [Fact]
        public void ShiftCShowsTheDebugConsole()
        {
            using var g = new Game();
            g.Do("wait 1");
            Assert.DoesNotContain("debugField", g.Screen);
            g.Do("keys LeftShift C", "wait 0.5");
            Assert.Contains("RegisterKit: Started.", g.Screen);
            g.Do("keys LeftShift C");
            Assert.DoesNotContain("debugField", g.Screen);
        }
    }
}
