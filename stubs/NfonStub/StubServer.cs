// Stand-in for the NFON portal API, configuration API and sign-in token URL; serves them on 127.0.0.1 for runs and tests.
// This file: the HTTP/1.1 server (TcpListener, any Host header, chunked request bodies), the sign-in checks of both
// API generations, the token URL and the REST verbs on the store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NfonStub
{
    public sealed class StubServer : IDisposable
    {
        public const string TokenPath = "/realms/login/protocol/openid-connect/token";
        const int TokenSeconds = 300;

        sealed class Account { public string ApiKey, Secret, Tenant; }

        sealed class Request
        {
            public string Method, Target, Path;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] Body = new byte[0];
            public string Header(string name) => Headers.TryGetValue(name, out string v) ? v : null;
        }

        sealed class Response
        {
            public int Status;
            public string ContentType = "application/json;charset=UTF-8";
            public byte[] Body = new byte[0];
            public JToken Json;
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        readonly TcpListener _listener;
        readonly List<Account> _accounts;
        readonly Dictionary<string, Tuple<Account, DateTime>> _tokens = new Dictionary<string, Tuple<Account, DateTime>>();
        readonly List<TcpClient> _clients = new List<TcpClient>();
        volatile bool _stopped;

        public Store Store { get; } = new Store();
        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port;
        public string TokenUrl => BaseUrl + TokenPath;

        public StubServer(int port, string seedDir = null)
        {
            seedDir = seedDir ?? DefaultSeedDir();
            _accounts = JArray.Parse(File.ReadAllText(Path.Combine(seedDir, "accounts.json")))
                .Select(a => new Account { ApiKey = (string)a["apiKey"], Secret = (string)a["secret"], Tenant = (string)a["tenant"] })
                .ToList();
            Store.Load(seedDir);
            Port = port;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        static string DefaultSeedDir()
        {
            // CodeBase keeps the original folder when a test runner shadow-copies the assembly.
            string dir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string seed = Path.Combine(dir, "seed");
            return Directory.Exists(seed) ? seed : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed");
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public JObject Get(string href) => Store.Get(href);
        public IEnumerable<JObject> Items(string collectionHref) => Store.Items(collectionHref) ?? new List<JObject>();
        public void Set(string href, JObject obj) => Store.Set(href, obj);
        public void Delete(string href) => Store.Delete(href);

        /// <summary>Makes every token given so far invalid, as if it had expired.</summary>
        public void ExpireTokens()
        {
            lock (_tokens) _tokens.Clear();
        }

        public void Start()
        {
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "NfonStub" }.Start();
        }

        public void Stop()
        {
            if (_stopped) return;
            _stopped = true;
            _listener.Stop();
            lock (_clients)
                foreach (TcpClient c in _clients) c.Close();
        }

        public void Dispose() => Stop();

        void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                lock (_clients) _clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                NetworkStream net = client.GetStream();
                BufferedStream input = new BufferedStream(net);
                while (!_stopped)
                {
                    Request req = ReadRequest(input, net);
                    if (req == null) break;
                    Response res;
                    try { res = Handle(req); }
                    catch (Exception ex) { res = Error(500, ex.Message); }
                    bool close = string.Equals(req.Header("Connection"), "close", StringComparison.OrdinalIgnoreCase);
                    Write(net, res, close);
                    if (close) break;
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            finally
            {
                lock (_clients) _clients.Remove(client);
                client.Close();
            }
        }

        static string ReadLine(Stream s)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n') bytes.Add((byte)b);
            if (b < 0 && bytes.Count == 0) return null;
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        static byte[] ReadExact(Stream s, int count)
        {
            byte[] buf = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = s.Read(buf, read, count - read)) <= 0) throw new IOException("Verbindung vorzeitig beendet.");
            return buf;
        }

        static Request ReadRequest(Stream input, Stream output)
        {
            string line = ReadLine(input);
            while (line == "") line = ReadLine(input);
            if (line == null) return null;
            string[] parts = line.Split(' ');
            if (parts.Length < 3) throw new IOException("Ungültige Anfragezeile: " + line);
            Request req = new Request { Method = parts[0].ToUpperInvariant(), Target = parts[1] };
            if (req.Target.StartsWith("http", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(req.Target, UriKind.Absolute, out Uri abs))
                req.Target = abs.PathAndQuery;
            int q = req.Target.IndexOf('?');
            req.Path = q < 0 ? req.Target : req.Target.Substring(0, q);
            while (!string.IsNullOrEmpty(line = ReadLine(input)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && !req.Headers.ContainsKey(line.Substring(0, colon).Trim()))
                    req.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (string.Equals(req.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                output.Write(cont, 0, cont.Length);
                output.Flush();
            }
            if ((req.Header("Transfer-Encoding") ?? "").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                MemoryStream body = new MemoryStream();
                while (true)
                {
                    string size = ReadLine(input) ?? throw new IOException("Chunk fehlt.");
                    int n = Convert.ToInt32(size.Split(';')[0].Trim(), 16);
                    if (n == 0)
                    {
                        while (!string.IsNullOrEmpty(ReadLine(input))) { }
                        break;
                    }
                    body.Write(ReadExact(input, n), 0, n);
                    ReadLine(input);
                }
                req.Body = body.ToArray();
            }
            else if (int.TryParse(req.Header("Content-Length"), out int length) && length > 0)
            {
                req.Body = ReadExact(input, length);
            }
            return req;
        }

        static void Write(Stream net, Response res, bool close)
        {
            if (res.Json != null) res.Body = Encoding.UTF8.GetBytes(res.Json.ToString(Formatting.None));
            StringBuilder head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(res.Status).Append(' ').Append(Reason(res.Status)).Append("\r\n");
            if (res.Body.Length > 0 || res.Status != 204) head.Append("Content-Type: ").Append(res.ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(res.Body.Length).Append("\r\n");
            foreach (KeyValuePair<string, string> h in res.Headers) head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            head.Append("Connection: ").Append(close ? "close" : "keep-alive").Append("\r\n\r\n");
            byte[] bytes = Encoding.UTF8.GetBytes(head.ToString());
            net.Write(bytes, 0, bytes.Length);
            net.Write(res.Body, 0, res.Body.Length);
            net.Flush();
        }

        static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 201: return "Created";
                case 204: return "No Content";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 409: return "Conflict";
                default: return "Internal Server Error";
            }
        }

        static Response Error(int status, string message)
        {
            return new Response { Status = status, Json = new JObject { ["status"] = status, ["message"] = message } };
        }

        Response Handle(Request req)
        {
            if (req.Path == TokenPath) return Token(req);
            bool neu = req.Path.StartsWith("/configuration/v1/", StringComparison.OrdinalIgnoreCase);
            if (!neu && !req.Path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase))
                return Error(404, "Unbekannter Pfad: " + req.Path);

            string fehler;
            Account account = neu ? BearerAccount(req, out fehler) : SignedAccount(req, out fehler);
            if (account == null) return Error(401, fehler);

            string canon = Store.Canon(req.Path);
            string tenant = Store.TenantOf(canon);
            if (tenant != null && !string.Equals(Uri.UnescapeDataString(tenant), account.Tenant, StringComparison.OrdinalIgnoreCase))
                return Error(403, "Der Schlüssel gehört nicht zur Anlage " + tenant + ".");

            Response res = Dispatch(req, canon);
            if (neu)
            {
                if (res.Json != null) Store.RewriteHrefs(res.Json, Store.OldRoot, Store.NewRoot);
                if (res.Headers.ContainsKey("Location")) res.Headers["Location"] = Store.SwapRoot(res.Headers["Location"], Store.OldRoot, Store.NewRoot);
            }
            return res;
        }

        Response Dispatch(Request req, string canon)
        {
            switch (req.Method)
            {
                case "GET":
                    JObject obj = Store.Get(canon);
                    if (obj != null) return ObjectResponse(obj, req.Header("Accept"), 200);
                    List<JObject> items = Store.Items(canon);
                    if (items == null) return Error(404, "Nicht gefunden: " + req.Path);
                    Dictionary<string, string> query = Query(req.Target);
                    int offset = query.TryGetValue("_offset", out string o) && int.TryParse(o, out int ov) && ov > 0 ? ov : 0;
                    int size = query.TryGetValue("_pagesize", out string s) && int.TryParse(s, out int sv) && sv > 0 ? sv : int.MaxValue;
                    JArray page = new JArray(items.Skip(offset).Take(size).Select(Store.JsonView));
                    return new Response
                    {
                        Status = 200,
                        Json = new JObject { ["href"] = canon, ["offset"] = offset, ["total"] = items.Count, ["size"] = page.Count, ["items"] = page }
                    };
                case "POST":
                case "PUT":
                    JObject body = Body(req, canon);
                    if (body == null) return Error(400, "Der Inhalt ist kein JSON-Objekt.");
                    if (req.Method == "PUT" && Store.Get(canon) == null && Store.IsCollection(canon)) return Error(405, "PUT geht nur an Objekte.");
                    string parent = canon.Substring(0, canon.LastIndexOf('/'));
                    if (req.Method == "PUT" && Store.Get(canon) == null && Store.Get(parent) == null && Store.Items(parent) == null)
                        return Error(404, "Nicht gefunden: " + req.Path);
                    if (req.Method == "PUT") return ObjectResponse(Store.Merge(canon, body), "application/json", 200);
                    if (Store.Get(canon) != null) return Error(405, "POST geht nur an Sammlungen.");
                    if (Store.Items(canon) == null) return Error(404, "Nicht gefunden: " + req.Path);
                    JObject created = Store.Create(canon, body);
                    if (created == null) return Error(409, "Das Objekt gibt es schon.");
                    Response res = ObjectResponse(created, "application/json", 201);
                    res.Headers["Location"] = (string)created["href"];
                    return res;
                case "DELETE":
                    return Store.Delete(canon) ? new Response { Status = 204 } : Error(404, "Nicht gefunden: " + req.Path);
                default:
                    return Error(405, "Methode nicht erlaubt: " + req.Method);
            }
        }

        /// <summary>
        /// A JSON body as it is; any other content type becomes a binary object (contentType, fileName, base64).
        /// Null when a JSON body does not parse to an object.
        /// </summary>
        static JObject Body(Request req, string canon)
        {
            string type = req.Header("Content-Type");
            if (type != null && type.IndexOf("json", StringComparison.OrdinalIgnoreCase) < 0)
            {
                string name = FileName(req.Header("Content-Disposition")) ?? canon.Substring(canon.LastIndexOf('/') + 1);
                return new JObject { ["contentType"] = type, ["fileName"] = name, ["base64"] = Convert.ToBase64String(req.Body) };
            }
            if (req.Body.Length == 0) return new JObject();
            try { return JToken.Parse(Encoding.UTF8.GetString(req.Body)) as JObject; }
            catch (JsonReaderException) { return null; }
        }

        static string FileName(string disposition)
        {
            int i = disposition?.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) ?? -1;
            return i < 0 ? null : disposition.Substring(i + 9).Split(';')[0].Trim().Trim('"');
        }

        /// <summary>
        /// A binary object is sent as bytes when Accept names a concrete non-JSON type (e.g. audio/x-wav), or when
        /// it has no data/links and JSON is not asked for; otherwise as JSON. Both carry its Content-Disposition.
        /// </summary>
        static Response ObjectResponse(JObject obj, string accept, int status)
        {
            Response res = new Response { Status = status };
            if (!Store.IsBinary(obj))
            {
                res.Json = Store.JsonView(obj);
                return res;
            }
            res.Headers["Content-Disposition"] = "attachment; filename=\"" + (string)obj["fileName"] + "\"";
            bool nurBinaer = !(obj["data"] as JArray ?? new JArray()).Any() && !(obj["links"] as JArray ?? new JArray()).Any();
            bool binaerVerlangt = (accept ?? "").Split(',').Select(a => a.Split(';')[0].Trim())
                .Any(a => a.Length > 0 && a != "*/*" && a.IndexOf("json", StringComparison.OrdinalIgnoreCase) < 0);
            if (binaerVerlangt || nurBinaer && (accept ?? "").IndexOf("json", StringComparison.OrdinalIgnoreCase) < 0)
            {
                res.ContentType = (string)obj["contentType"] ?? "application/octet-stream";
                res.Body = Convert.FromBase64String((string)obj["base64"] ?? "");
            }
            else
            {
                res.Json = Store.JsonView(obj);
            }
            return res;
        }

        static Dictionary<string, string> Query(string target)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int q = target.IndexOf('?');
            if (q < 0) return result;
            foreach (string pair in target.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                result[name] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return result;
        }

        /// <summary>
        /// Old API: "Authorization: NFON-API key:base64(HMAC-SHA1(secret, text))" with text either
        /// "METHOD\nContent-MD5\nContent-Type\nx-nfon-date\npath?query" or "METHOD\nx-nfon-date\npath?query", built
        /// from the header values and the request target exactly as received. A sent Content-MD5 must be the MD5
        /// hex of the received body.
        /// </summary>
        Account SignedAccount(Request req, out string fehler)
        {
            fehler = "Fehlende oder ungültige NFON-API-Signatur.";
            string auth = req.Header("Authorization");
            string date = req.Header("x-nfon-date");
            if (auth == null || date == null || !auth.StartsWith("NFON-API ", StringComparison.Ordinal)) return null;
            string credentials = auth.Substring(9).Trim();
            int colon = credentials.LastIndexOf(':');
            if (colon <= 0) return null;
            string key = credentials.Substring(0, colon), signature = credentials.Substring(colon + 1);
            Account account = _accounts.FirstOrDefault(a => a.ApiKey == key);
            if (account == null)
            {
                fehler = "Unbekannter API-Key.";
                return null;
            }
            string md5 = req.Header("Content-MD5");
            if (md5 != null && !md5.Equals(Md5Hex(req.Body), StringComparison.OrdinalIgnoreCase))
            {
                fehler = "Content-MD5 passt nicht zum Inhalt.";
                return null;
            }
            string lang = req.Method + "\n" + md5 + "\n" + req.Header("Content-Type") + "\n" + date + "\n" + req.Target;
            string kurz = req.Method + "\n" + date + "\n" + req.Target;
            return signature == Hmac(account.Secret, lang) || signature == Hmac(account.Secret, kurz) ? account : null;
        }

        Account BearerAccount(Request req, out string fehler)
        {
            fehler = "Fehlender, unbekannter oder abgelaufener Access-Token.";
            string auth = req.Header("Authorization") ?? "";
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            lock (_tokens)
                return _tokens.TryGetValue(auth.Substring(7).Trim(), out Tuple<Account, DateTime> t) && t.Item2 > DateTime.UtcNow ? t.Item1 : null;
        }

        /// <summary>Client-credentials grant: form body grant_type=client_credentials, Basic auth key:secret.</summary>
        Response Token(Request req)
        {
            if (req.Method != "POST") return Error(405, "Nur POST.");
            string auth = req.Header("Authorization") ?? "";
            Account account = null;
            if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string pair;
                try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())); }
                catch (FormatException) { pair = ""; }
                int colon = pair.IndexOf(':');
                if (colon > 0)
                    account = _accounts.FirstOrDefault(a => a.ApiKey == pair.Substring(0, colon) && a.Secret == pair.Substring(colon + 1));
            }
            if (account == null)
                return new Response { Status = 401, Json = new JObject { ["error"] = "invalid_client", ["error_description"] = "Invalid client credentials" } };
            Query("?" + Encoding.UTF8.GetString(req.Body)).TryGetValue("grant_type", out string grant);
            if (grant != "client_credentials")
                return new Response { Status = 400, Json = new JObject { ["error"] = "unsupported_grant_type" } };
            string token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            lock (_tokens) _tokens[token] = Tuple.Create(account, DateTime.UtcNow.AddSeconds(TokenSeconds));
            return new Response
            {
                Status = 200,
                Json = new JObject { ["access_token"] = token, ["expires_in"] = TokenSeconds, ["token_type"] = "Bearer" }
            };
        }

        static string Md5Hex(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
        }

        static string Hmac(string secret, string text)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }
}
