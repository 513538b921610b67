// Plain stand-in of the game's backend and of Facebook's sign-in and Graph API, since neither can be reached here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Obj = System.Collections.Generic.Dictionary<string, object>;

namespace Server
{
    // The remote classes and methods that RegisterKit calls through Remoting.php.
    public partial class Backend
    {
        const int Levels = 9;

        class Account
        {
            public string Hash, Email, Password, Username, Picture, AccountType;
            public bool Deleted;
            public int[] Best = new int[Levels]; // best time in ms per level, 0 when none
        }

        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, int> sessions = new Dictionary<string, int>(); // hash -> level of its open session

        Obj Remote(Dictionary<string, string> form, Dictionary<string, byte[]> files)
        {
            Dictionary<string, string> p = ParseParams(form.GetValueOrDefault("params"));
            if (p == null) return Answer(false, "error", "Malformed params.");
            string call = form.GetValueOrDefault("class") + "." + form.GetValueOrDefault("method");
            byte[] file = files.GetValueOrDefault("file_data");
            string hash = p.GetValueOrDefault("hash"), email = p.GetValueOrDefault("email");
            lock (gate)
            {
                switch (call)
                {
                    case "remote.Authenticate.getUserData": return GetUserData(hash ?? "");
                    case "remote.Authenticate.login": return Login(email, p.GetValueOrDefault("password"));
                    case "remote.Authenticate.sendLostPassword": return SendLostPassword(email);
                    case "remote.Authenticate.checkValidation":
                        return Live(hash) == null ? Answer(false, "nouser", "No account for this hash.")
                            : Answer(true, "validated", "The account is validated.", ("validated", 1));
                    case "remote.Authenticate.deleteAccount": return DeleteAccount(hash);
                    // The game's unlock key: no code passes, whatever is sent.
                    case "remote.Authenticate.checkSecretCode": return Answer(false, "wrongcode", "This code is not valid.");
                    case "remote.Register.registerByEmail": return Register(p, "email", file);
                    case "remote.Register.registerByFacebook": return Register(p, "facebook", null);
                    case "remote.GameSession.start": return StartSession(hash, p.GetValueOrDefault("level"));
                    case "remote.GameSession.stop": return StopSession(p.GetValueOrDefault("data"));
                    case "remote.Leaderboard.getLeaderboardByLevel": return Leaderboard(p.GetValueOrDefault("level"), p.GetValueOrDefault("max"), hash);
                    case "remote.Image.saveComposite": return SaveComposite(p.GetValueOrDefault("image"), file);
                    default: return Answer(false, "error", "Unknown call " + call + ".");
                }
            }
        }

        Obj GetUserData(string hash)
        {
            if (hash == "") return Answer(true, "nohash", "No hash given.");
            Account account = Live(hash);
            if (account == null) return Answer(true, "notfound", "No account for this hash.");
            Obj data = new Obj();
            data["hash"] = account.Hash;
            data["username"] = account.Username;
            data["email"] = account.Email;
            data["picture"] = account.Picture;
            data["validated"] = 1;  // no e-mail here: registered accounts count as validated
            data["unlocked"] = 0;   // only a secret code could unlock, and none passes
            data["secretcode"] = "";
            data["suspended"] = 0;
            data["accounttype"] = account.AccountType;
            for (int level = 0; level < Levels; level++)
                data["scoreL" + level] = account.Best[level];
            return Answer(true, "success", "User data.", ("data", data));
        }

        Obj Login(string email, string password)
        {
            Account account = ByEmail(email);
            if (account == null) return Answer(false, "nouser", "No account for this e-mail.");
            if (account.Deleted) return Answer(false, "deleted", "This account was deleted.");
            if (account.Password == null || account.Password != password) return Answer(false, "wrongpassword", "Wrong password.");
            return Answer(true, "success", "Logged in.", ("hash", account.Hash));
        }

        Obj SendLostPassword(string email)
        {
            Account account = ByEmail(email);
            if (account == null) return Answer(false, "nouser", "No account for this e-mail.");
            if (account.Deleted) return Answer(false, "deleted", "This account was deleted.");
            return Answer(true, "success", "A new password was sent to " + account.Email + ".");
        }

        Obj DeleteAccount(string hash)
        {
            Account account = Live(hash);
            if (account == null) return Answer(false, "nouser", "No account for this hash.");
            account.Deleted = true;
            sessions.Remove(hash);
            return Answer(true, "success", "Account deleted.");
        }

        // By e-mail (with password, and a picture as file_data) or by Facebook (fields mapped from the Graph profile).
        Obj Register(Dictionary<string, string> p, string type, byte[] picture)
        {
            string email = p.GetValueOrDefault("email")?.Trim(), password = p.GetValueOrDefault("password");
            if (string.IsNullOrEmpty(email) || (type == "email" && string.IsNullOrEmpty(password)))
                return Answer(false, "error", type == "email" ? "E-mail and password are required." : "The Facebook profile gave no e-mail.");
            Account existing = ByEmail(email);
            if (existing != null && !existing.Deleted)
                return type == "email" ? Answer(false, "already", "This e-mail is already used.")
                    : Answer(true, "exists", "Signed in to the existing account.", ("hash", existing.Hash));
            Account account = new Account
            {
                Hash = Guid.NewGuid().ToString("N"), Email = email, AccountType = type,
                Password = type == "email" ? password : null,
                Username = p.GetValueOrDefault("username") ?? p.GetValueOrDefault("name") ?? "",
                Picture = picture != null && picture.Length > 0 ? KeepPicture(picture) : p.GetValueOrDefault("picture") ?? "",
            };
            foreach (var field in p)
            {
                if (field.Key.StartsWith("scoreL") && int.TryParse(field.Key.Substring(6), out int level) && level >= 0 && level < Levels)
                    account.Best[level] = Int(field.Value, out int ms) && ms > 0 ? ms : 0;
            }
            accounts.Add(account);
            return Answer(true, type == "email" ? "success" : "newuser", "Account created.", ("hash", account.Hash));
        }

        Obj StartSession(string hash, string levelText)
        {
            if (!Int(levelText, out int level) || level < 0 || level >= Levels) return Answer(false, "error", "Bad level.");
            if (Live(hash) == null) return Answer(false, "nouser", "No account for this hash.");
            sessions[hash] = level;
            return Answer(true, "success", "Session started on level " + level + ".");
        }

        // data is "level@hash#SCOREHEX", the time in ms written in hexadecimal.
        Obj StopSession(string data)
        {
            Match m = Regex.Match(data ?? "", @"^([0-8])@([^#]+)#([0-9A-Fa-f]{1,8})$");
            if (!m.Success) return Answer(false, "nomatch", "Unreadable session data.");
            int level = m.Groups[1].Value[0] - '0', score = int.Parse(m.Groups[3].Value, NumberStyles.HexNumber);
            string hash = m.Groups[2].Value;
            Account account = Live(hash);
            if (account == null) return Answer(false, "nouser", "No account for this hash.");
            if (!sessions.TryGetValue(hash, out int open)) return Answer(false, "nosession", "No open session.");
            if (open != level || score < 0) return Answer(false, "nomatch", "The open session is on level " + open + ", not " + level + ".");
            sessions.Remove(hash);
            if (score > 0 && (account.Best[level] == 0 || score < account.Best[level]))
                account.Best[level] = score;
            return Answer(true, "success", "Level " + level + ": " + score + " ms, best " + account.Best[level] + " ms.");
        }

        Obj Leaderboard(string levelText, string maxText, string hash)
        {
            if (!Int(levelText, out int level) || level < 0 || level >= Levels || !Int(maxText ?? "30", out int max) || max < 0)
                return Answer(false, "error", "Bad level or max.");
            List<Account> ranking = accounts.Where(a => !a.Deleted && a.Best[level] > 0).OrderBy(a => a.Best[level]).ToList();
            int rank = hash == null ? -1 : ranking.FindIndex(a => a.Hash == hash);
            var scores = ranking.Take(max).Select(a => new Obj
            {
                ["username"] = a.Username,
                ["time"] = TimeSpan.FromMilliseconds(a.Best[level]).ToString(@"mm\:ss\:ff"),
            }).ToList();
            return Answer(true, "success", ranking.Count + " ranked on level " + level + ".", ("scores", scores), ("rank", rank < 0 ? -1 : rank + 1));
        }

        // The image comes as file_data, or base64 in the "image" param.
        Obj SaveComposite(string base64, byte[] image)
        {
            try { image ??= base64 == null ? null : Convert.FromBase64String(base64); }
            catch (FormatException) { return Answer(false, "error", "The image is not base64."); }
            if (image == null || image.Length == 0) return Answer(false, "error", "No image sent.");
            return Answer(true, "success", "Image saved.", ("url", KeepPicture(image)));
        }

        Account Live(string hash) => accounts.FirstOrDefault(a => !a.Deleted && a.Hash == hash);

        // The live account of that e-mail, else a deleted one.
        Account ByEmail(string email) => accounts.Where(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase))
            .OrderBy(a => a.Deleted).FirstOrDefault();

        Obj Answer(bool success, string status, string details, params (string, object)[] more)
        {
            Obj answer = new Obj { ["success"] = success ? "true" : "false", ["status"] = status, ["details"] = details, ["gamemode"] = free ? "free" : "campaign" };
            foreach (var (key, value) in more)
                answer[key] = value;
            return answer;
        }

        static bool Int(string text, out int value)
        {
            bool ok = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d == Math.Floor(d) && Math.Abs(d) <= int.MaxValue;
            value = ok ? (int)d : 0;
            return ok;
        }

        // params is a JSON object whose values are read as text; null when missing or malformed.
        static Dictionary<string, string> ParseParams(string json)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json ?? "");
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return null;
                return doc.RootElement.EnumerateObject().ToDictionary(prop => prop.Name, prop => prop.Value.ValueKind switch
                {
                    JsonValueKind.String => prop.Value.GetString(),
                    JsonValueKind.Null => null,
                    _ => prop.Value.GetRawText(), // numbers, true/false, objects
                });
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException) { return null; }
        }
    }
}
