using System;

namespace Example
{
    // What the player is started with: the backend address, the device and the PlayerPrefs file.
    public class Settings
    {
        public string BackendUrl = "http://127.0.0.1:8085";
        public bool NoGyroscope;
        public string PlayerPrefsPath = "playerprefs.json";
        public string ImagePath; // the file the phone's picture picker hands back (null: the user picks nothing)

        public const string Usage = "usage: Example [--backend URL] [--no-gyro] [--prefs FILE] [--image FILE]";

        // The command line; throws ArgumentException on a bad option.
        public static Settings Parse(string[] args)
        {
            var s = new Settings();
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
