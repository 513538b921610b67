using System;

namespace Example
{
    // What the player is started with: the backend address, the device and the PlayerPrefs file.
    public class Settings
    {
        public string BackendUrl = "http://127.0.0.1:8085";
        public bool NoGyroscope;
        public string PlayerPrefsPath = "playerprefs.json";
        public string ImagePath; // the file the phone's picture picker hands back (null: MobileKit's own setting)

        public const string Usage = "usage: Example [--backend URL] [--no-gyro] [--prefs FILE] [--image FILE]"
            + " (environment: GAME_BACKEND, GAME_NO_GYRO=1, PLAYERPREFS_FILE, MOBILEKIT_IMAGE)";

        // Environment first, then the command line; throws ArgumentException on a bad option.
        public static Settings Parse(string[] args)
        {
            var s = new Settings();
            string Env(string name) => Environment.GetEnvironmentVariable(name) is string v && v != "" ? v : null;
            s.BackendUrl = Env("GAME_BACKEND") ?? s.BackendUrl;
            s.NoGyroscope = Env("GAME_NO_GYRO") == "1";
            s.PlayerPrefsPath = Env("PLAYERPREFS_FILE") ?? s.PlayerPrefsPath;
            for (int i = 0; i < args.Length; i++)
            {
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
                switch (args[i])
                {
                    case "--backend": s.BackendUrl = Value(); break;
                    case "--no-gyro": s.NoGyroscope = true; break;
                    case "--prefs": s.PlayerPrefsPath = Value(); break;
                    case "--image": s.ImagePath = Value(); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            s.BackendUrl = s.BackendUrl.TrimEnd('/');
            return s;
        }
    }
}
