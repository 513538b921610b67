using System;
using System.Collections;
using System.IO;
using DradaFen;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class RegisterTests
    {
        static string Label(string id) => LabelManager.GetLabel(id);

        static Game ToRegister(Game g)
        {
            g.ToMainMenu().Do("click settingsButton", "click signInButton", "wait 1.5");
            Assert.Equal("Register", g.Scene);
            return g;
        }

        [Fact]
        public void EmailLoginValidatesThenSignsIn()
        {
            var email = Email();
            NewAccount(email, "secret1", "Lina");
            using var g = ToRegister(new Game());
            g.Do("click loginPanel.emailButton", "wait 1", "type loginForm.emailField not-an-email", "type loginForm.passwordField abc",
                "click loginForm.submitButton");
            Assert.Contains("Text toolTipText: " + Label("label_fieldrequired"), g.Screen);
            Assert.DoesNotContain(Label("registration_email_login"), g.Screen);

            g.Do("type loginForm.emailField " + email, "type loginForm.passwordField wrong-password", "click loginForm.submitButton", "wait 0.5");
            Assert.Contains(Label("registration_email_login_failed"), g.Screen);
            g.Do("wait 3.5");
            Assert.Contains("Button loginPanel.emailButton", g.Screen);
            Assert.Equal("", PlayerPrefs.GetString("hash"));

            g.Do("type loginForm.passwordField secret1", "click loginForm.submitButton", "wait 0.5");
            Assert.Contains(Label("registration_email_login_success"), g.Screen);
            g.Do("wait 4");
            Assert.Equal("MainMenu", g.Scene);
            Assert.NotEqual("", PlayerPrefs.GetString("hash"));
            Assert.Equal("Lina", PlayerPrefs.GetString("username"));
            Assert.Equal(1, PlayerPrefs.GetInt("validated"));
        }

        [Fact]
        public void EmailRegistrationWithPictureThenAlreadyUsed()
        {
            var picture = Path.GetTempFileName();
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4 });
            MobileKit.ImagePath = picture;
            var email = Email();
            try
            {
                using (var g = ToRegister(new Game(prefs: Prefs(("scoreL1", 52000)))))
                {
                    g.Do("click loginPanel.emailButton", "wait 1", "click loginForm.registerButton", "wait 1",
                        "type registerForm.usernameField Nova Pilot", "type registerForm.emailField " + email,
                        "type registerForm.passwordField secret1", "click registerForm.selectPictureButton", "click registerForm.submitButton", "wait 0.5");
                    Assert.Contains(Label("registration_email_success"), g.Screen);
                    g.Do("click okButton", "wait 2.5");
                    Assert.Equal("MainMenu", g.Scene);
                    Assert.Equal("Nova Pilot", PlayerPrefs.GetString("username"));
                    Assert.Equal(52000, PlayerPrefs.GetInt("scoreL1"));
                    Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4 }, new WWW(PlayerPrefs.GetString("picture")).bytes);
                }
                using (var g = ToRegister(new Game()))
                {
                    g.Do("click loginPanel.emailButton", "wait 1", "click loginForm.registerButton", "wait 1",
                        "type registerForm.usernameField Other", "type registerForm.emailField " + email,
                        "type registerForm.passwordField secret2", "click registerForm.submitButton", "wait 0.5");
                    Assert.Contains(Label("error_alreadyused"), g.Screen);
                    g.Do("wait 3.5");
                    Assert.Contains("Button loginPanel.emailButton", g.Screen);
                }
            }
            finally { MobileKit.ImagePath = null; File.Delete(picture); }
        }

        [Fact]
        public void LostPasswordKnownAndUnknownEmail()
        {
            var email = Email();
            NewAccount(email);
            using var g = ToRegister(new Game());
            g.Do("click loginPanel.emailButton", "wait 1", "click loginForm.lostPasswordButton", "wait 1",
                "type lostPasswordForm.emailField " + email, "click lostPasswordForm.submitButton", "wait 0.5");
            Assert.Contains(Label("registration_lostpassword_success"), g.Screen);
            g.Do("wait 3.5", "click loginPanel.emailButton", "wait 1", "click loginForm.lostPasswordButton", "wait 1",
                "type lostPasswordForm.emailField " + Email(), "click lostPasswordForm.submitButton", "wait 0.5");
            Assert.Contains(Label("error_lostpassword_nouser"), g.Screen);
        }

        [Fact]
        public void FacebookRegistrationThroughTheBrowserSignIn()
        {
            var email = Email();
            using var g = ToRegister(new Game());
            g.Do("click loginPanel.fbButton", "wait 1");
            Assert.Contains(Label("registration_fb_login"), g.Screen);
            Assert.StartsWith(Url + "/php/services/facebook/login.php?lg=english&state=", Host.LastOpenedUrl);
            g.Do("wait 4");
            Assert.False(FBConnect.isLogged);
            Get(Host.LastOpenedUrl + "&name=Ada%20Star&email=" + email);
            g.Do("wait 4");
            Assert.Contains(Label("registration_fb_success"), g.Screen);
            g.Do("click okButton", "wait 2.5");
            Assert.Equal("MainMenu", g.Scene);
            Assert.Equal("Ada Star", PlayerPrefs.GetString("username"));
            Assert.Equal("facebook", PlayerPrefs.GetString("accounttype"));
            Hashtable posted = null;
            FBConnect.PostLinkOnUserTimeline("My best time", "https://race.test", r => posted = r, r => posted = r);
            g.Do("wait 0.1");
            Assert.Equal(true, posted["success"]);
        }

        [Fact]
        public void CancelReturnsToMainMenu()
        {
            using var g = ToRegister(new Game());
            g.Do("click loginPanel.cancelButton", "wait 1.5");
            Assert.Equal("MainMenu", g.Scene);
        }

        [Fact]
        public void KitCallsWithoutAScreen()
        {
            var email = Email();
            var hash = NewAccount(email);
            using var g = new Game(prefs: Prefs(("hash", hash)));
            g.Do("wait 0.5");
            Hashtable ok = null, failed = null;
            RegisterKitCallback Ok = r => ok = r, Failed = r => failed = r;

            RegisterKit.CheckValidation(Ok, Failed);
            g.Do("wait 0.1");
            Assert.Equal("validated", ok["status"]);

            var image = new Hashtable { ["hash"] = hash, ["image"] = Convert.ToBase64String(new byte[] { 137, 80, 78, 71, 9 }) };
            RegisterKit.SaveCompositeImage(image, Ok, Failed);
            g.Do("wait 0.1");
            Assert.Equal(new byte[] { 137, 80, 78, 71, 9 }, new WWW(ok["url"].ToString()).bytes);

            FBConnect.PostLinkOnUserTimeline("My best time", "https://race.test", r => ok = r, r => failed = r);
            Assert.Equal(false, failed["success"]);

            RegisterKit.DeleteAccount(Ok, Failed);
            g.Do("wait 0.1");
            Assert.Equal("success", ok["status"]);
            RegisterKit.LoginWithEmail(email, "secret1", Ok, Failed);
            g.Do("wait 0.1");
            Assert.Equal("deleted", failed["status"]);

            PlayerPrefs.SetString("username", "gone");
            RegisterKit.LogOut();
            g.Do("wait 0.1");
            Assert.Equal("Intro", g.Scene);
            Assert.Equal("", PlayerPrefs.GetString("username"));
        }
    }
}
