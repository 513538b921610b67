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
            }
            using (var g = ToLevelZero(hash))
            {
                Call("remote.Authenticate", "deleteAccount", new { hash });
                g.Do("click startSessionButton", "wait 0.5");
                Assert.Contains(LabelManager.GetLabel("error_session_nouser"), g.Screen);
            }
        }
    }
}
