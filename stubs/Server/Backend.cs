// Plain stand-in of the game's backend and of Facebook's sign-in and Graph API, since neither can be reached here.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Obj = System.Collections.Generic.Dictionary<string, object>;

namespace Server
{
    // HTTP on 127.0.0.1: the game's Remoting.php (see Remote.cs), the pictures it keeps,
    // Facebook's login.php/token.php and a Graph API under /graph/. State lives in memory.
    public partial class Backend : IDisposable
    {
        record Reply(int Code, string Type, byte[] Body);

        class FbUser
        {
            public string Id, Name, Email;
            public List<string[]> Feed = new List<string[]>(); // message, link
        }

        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly bool free;
        readonly Dictionary<string, byte[]> pictures = new Dictionary<string, byte[]>();
        readonly Dictionary<string, FbUser> fbUsers = new Dictionary<string, FbUser>(StringComparer.OrdinalIgnoreCase); // by e-mail
        readonly Dictionary<string, string> stateTokens = new Dictionary<string, string>(); // sign-in state -> token
        readonly Dictionary<string, FbUser> tokens = new Dictionary<string, FbUser>();

        public string Url { get; }

        // Port 0 picks a free loopback port.
        public Backend(int port, bool free = false)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            this.free = free;
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "Backend" }.Start();
        }

        public void Dispose() => listener.Close();

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            Reply reply;
            try { reply = Route(context.Request); }
            catch (Exception e) { reply = Text(500, "text/plain", "Server error: " + e.Message); }
            try
            {
                context.Response.StatusCode = reply.Code;
                context.Response.ContentType = reply.Type;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception) { } // the client went away
        }

        Reply Route(HttpListenerRequest req)
        {
            string path = req.Url.AbsolutePath;
            NameValueCollection query = HttpUtility.ParseQueryString(req.Url.Query);
            bool post = req.HttpMethod == "POST";
            var fields = new Dictionary<string, string>();
            var files = new Dictionary<string, byte[]>();
            if (post) ReadForm(req, fields, files);
            if (path == "/php/Remoting.php")
                return post ? Json(200, Remote(fields, files)) : Text(405, "text/plain", "POST only");
            if (path.StartsWith("/pictures/") && !post)
            {
                byte[] bytes;
                lock (gate) pictures.TryGetValue(path.Substring("/pictures/".Length), out bytes);
                if (bytes == null) return Text(404, "text/plain", "No such picture");
                return new Reply(200, bytes.Length > 1 && bytes[0] == 0x89 && bytes[1] == 'P' ? "image/png" : "image/jpeg", bytes);
            }
            if (path == "/php/services/facebook/login.php")
                return FacebookLogin(query["state"], query["name"], query["email"]);
            if (path == "/php/services/facebook/token.php")
            {
                string token = null;
                lock (gate) if (query["state"] != null) stateTokens.TryGetValue(query["state"], out token);
                return Json(200, token == null ? new Obj() : new Obj { ["access_token"] = token });
            }
            if (path.StartsWith("/graph/"))
                return Graph(post, path.Substring("/graph/".Length), query, fields);
            return Text(404, "text/plain", "Not found");
        }

        // A person's browser opens login.php with the game's state; the game then polls token.php with it.
        Reply FacebookLogin(string state, string name, string email)
        {
            if (string.IsNullOrEmpty(state) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email))
                return Text(400, "text/html", "<html><body>Missing state, name or email.</body></html>");
            lock (gate)
            {
                if (!fbUsers.TryGetValue(email, out FbUser user))
                    fbUsers[email] = user = new FbUser { Id = (100000000000001L + fbUsers.Count).ToString(), Email = email };
                user.Name = name;
                string token = Guid.NewGuid().ToString("N");
                stateTokens[state] = token;
                tokens[token] = user;
            }
            return Text(200, "text/html", "<html><body>Signed in to Facebook as " + WebUtility.HtmlEncode(name) + ". You can go back to the game.</body></html>");
        }

        // Graph API: GET me?fields=... and POST me/feed, with access_token in the query (or the form).
        Reply Graph(bool post, string path, NameValueCollection query, Dictionary<string, string> form)
        {
            List<string> parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            string route = string.Join("/", parts), token = query["access_token"] ?? form.GetValueOrDefault("access_token");
            lock (gate)
            {
                if (token == null || !tokens.TryGetValue(token, out FbUser user))
                    return GraphError(400, "Invalid OAuth access token.", 190);
                if (!post && route == "me")
                {
                    Obj me = new Obj();
                    foreach (string field in query["fields"].Split(',').Select(f => f.Trim()))
                    {
                        object value = field switch
                        {
                            "id" => user.Id, "name" => user.Name, "email" => user.Email,
                            "picture" => new Obj { ["data"] = new Obj { ["url"] = "" } },
                            "age_range" => new Obj { ["min"] = 18 },
                            _ => null, // fields not granted are left out, as Facebook does
                        };
                        if (value != null) me[field] = value;
                    }
                    return Json(200, me);
                }
                if (post && route == "me/feed")
                {
                    string message = form.GetValueOrDefault("message") ?? "", link = form.GetValueOrDefault("link") ?? "";
                    if (message == "" && link == "") return GraphError(400, "(#100) Missing message or attachment.", 100);
                    user.Feed.Add(new[] { message, link });
                    return Json(200, new Obj { ["id"] = user.Id + "_" + user.Feed.Count });
                }
                return GraphError(404, "Unknown path components: /" + route, 2500);
            }
        }

        static Reply GraphError(int code, string message, int fbCode) =>
            Json(code, new Obj { ["error"] = new Obj { ["message"] = message, ["type"] = "OAuthException", ["code"] = fbCode } });

        // A POST body: url-encoded, or multipart/form-data when a file is sent.
        static void ReadForm(HttpListenerRequest req, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
        {
            MemoryStream buffer = new MemoryStream();
            req.InputStream.CopyTo(buffer);
            byte[] body = buffer.ToArray();
            Match boundary = Regex.Match(req.ContentType ?? "", @"multipart/form-data.*boundary=(?:""([^""]+)""|([^;\s]+))", RegexOptions.IgnoreCase);
            if (!boundary.Success)
            {
                NameValueCollection pairs = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                foreach (string key in pairs.AllKeys.Where(k => k != null)) fields[key] = pairs[key];
                return;
            }
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value + boundary.Groups[2].Value);
            for (int at = IndexOf(body, delimiter, 0); at >= 0;)
            {
                int start = at + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break; // closing delimiter
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                int next = headEnd < 0 ? -1 : IndexOf(body, delimiter, headEnd + 4);
                if (next < 0) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                byte[] data = body[(headEnd + 4)..Math.Max(headEnd + 4, next - 2)]; // less the CRLF before the delimiter
                string name = HeaderParam(head, "name");
                if (name != null && HeaderParam(head, "filename") != null) files[name] = data;
                else if (name != null) fields[name] = Encoding.UTF8.GetString(data);
                at = next;
            }
        }

        static string HeaderParam(string head, string key)
        {
            Match m = Regex.Match(head, "(?<![A-Za-z])" + key + @"=(?:""([^""]*)""|([^;\r\n]*))", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value + m.Groups[2].Value : null;
        }

        static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (int i = from; i <= haystack.Length - needle.Length; i++)
                if (haystack.AsSpan(i, needle.Length).SequenceEqual(needle)) return i;
            return -1;
        }

        static Reply Json(int code, object value) => new Reply(code, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(value));

        static Reply Text(int code, string type, string text) => new Reply(code, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));

        string KeepPicture(byte[] bytes)
        {
            string name = Guid.NewGuid().ToString("N") + ".jpg";
            pictures[name] = bytes;
            return Url + "/pictures/" + name;
        }
    }
}
