// Stands in for the game's own HTTP server, which can't be had here: the services under
// CRGlobals.GAME_SERVICES_BASEURL (get_service.php, user_info.php, friends.php, get_news.php,
// gameService.php, errorLogService.php, mobilepay.php). A plain HTTP/1.1 proxy on 127.0.0.1 that the
// game reaches through the http_proxy variable: it takes absolute and plain request URIs, matches on
// the path's file name, keeps what the game sends in memory and answers from it. Payment answers
// unpaid ("refused") unless a test sets PaymentAnswer; an "ok" credits the package's RC, read from
// Assets/Resources/Data/payment_packages.xml, to the user's save. The daily bonus claimed (the quest's
// QUEST_COMPLETED KPI) sets the user's last claim and bonus level, answered at sign-in.
// Usage: dotnet run --project stubs/GameServer -- [--port N]   (prints the proxy URL, serves until killed)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;

namespace GameServerStandIn
{
    public sealed class GameServer : IDisposable
    {
        // The salts the game appends before its MD5 sums, carried as the values CMiscUtils.Calculate
        // gives for CHTTPGameServiceRequest.NAME, CAlvarioInteractionManagerImpl.NAME, CHTTPLogManager.NAME.
        private const string GameServiceSalt = "PUGGCTnzrFreivprErdhrfg";
        private const string UserInfoSalt = "PNyinevbVagrenpgvbaZnantreVzcy";
        private const string LogSalt = "PUGGCYbtZnantre";
        // The game's id of its daily login bonus quest: the checksum (CChecksumCalculator) of CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME.
        private const string DailyBonusQuestId = "-413621503";
        private const string QuestCompletedKpi = "10"; // KPI.EKPIType.QUEST_COMPLETED
        public const string Refused = "refused";

        public sealed class Call
        {
            public string Method;
            public string Path;
            public string Query;
            public IReadOnlyDictionary<string, string> Form;
        }

        private sealed class User
        {
            public string Id, Name, Img, PortalId, Udid, Token;
            public JsonObject Game;
            public int Registered, LastLogin = -1, LastUpd = -1, LastReq = -1, BonusClaim = -1, BonusLevel = -1;
        }

        private sealed class Help
        {
            public string Helper, Owner;
            public JsonObject Node;
            public int Time;
        }

        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly byte[] s_Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
        private const int NoRelation = -1; // Friend.EState.NONE; the other states as the game numbers them
        private static readonly int[] s_Mirror = { NoRelation, 0, 1, 3, 2, 5, 4 }; // Friend.EState (from NONE) as the other side sees it

        private readonly object m_Lock = new object();
        private readonly TcpListener m_Listener;
        private readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
        private readonly Dictionary<string, string> m_Sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, int> m_FriendStates = new Dictionary<string, int>();
        private readonly Dictionary<string, List<JsonNode>> m_Transfers = new Dictionary<string, List<JsonNode>>();
        private readonly List<Help> m_Helps = new List<Help>();
        private readonly List<JsonNode> m_News = new List<JsonNode>();
        private readonly List<string> m_Kpis = new List<string>();
        private readonly List<string> m_Log = new List<string>();
        private readonly List<Call> m_Calls = new List<Call>();
        private readonly HashSet<string> m_PaidReceipts = new HashSet<string>();
        private int m_NextId = 1000;
        private volatile bool m_Stopped;

        public string ProxyUrl { get; private set; }
        public bool BreakChecksum { get; set; }
        public string PaymentAnswer { get; set; } = Refused;
        /// <summary>The harbour (save JSON) a player new to the server starts with; the default saves under Assets when null.</summary>
        public string NewUserGame { get; set; }
        /// <summary>When a player new to the server last claimed the daily bonus (unix seconds) and at which level; -1: never.</summary>
        public int NewUserBonusClaim { get; set; } = -1;
        public int NewUserBonusLevel { get; set; } = -1;
        /// <summary>When a player new to the server last sent an update (unix seconds); -1: never.</summary>
        public int NewUserLastUpdate { get; set; } = -1;
        /// <summary>RC of each payment package id, as the payment backend knows them: the products of payment_packages.xml.</summary>
        public Dictionary<string, int> PaymentPackages { get; } = LoadPaymentPackages();
        /// <summary>The levels of Assets/Resources/Data/daily_login_bonus.xml that the bonus goes round, as the game counts them (CRStaticDataManager.GetNumDailyLoginBonusLevels).</summary>
        private static readonly int s_BonusLevels = DataFile("daily_login_bonus.xml") == null ? 1
            : XDocument.Load(DataFile("daily_login_bonus.xml")).Root.Elements("level").Select(l => (string)l.Attribute("idx")).Distinct().Count() - 1;

        public IReadOnlyList<Call> Calls { get { lock (m_Lock) return m_Calls.ToArray(); } }
        public IReadOnlyList<string> Kpis { get { lock (m_Lock) return m_Kpis.ToArray(); } }
        public IReadOnlyList<string> LogEntries { get { lock (m_Lock) return m_Log.ToArray(); } }

        private GameServer(int _port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, _port);
            m_Listener.Start();
            ProxyUrl = "http://127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port + "/";
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public static GameServer Start(int _port = 0) { return new GameServer(_port); }

        public void Stop() { m_Stopped = true; m_Listener.Stop(); }

        public void Dispose() { Stop(); }

        //------------------------------------------------------------------------------------------
        // Seeding and inspection

        public void AddUser(string _id, string _name) { lock (m_Lock) GetOrAddUser(_id).Name = _name; }

        public void SetFriendState(string _userId, string _otherId, int _state)
        {
            lock (m_Lock)
            {
                GetOrAddUser(_userId);
                GetOrAddUser(_otherId);
                SetState(_userId, _otherId, _state);
            }
        }

        public void SetGame(string _userId, string _gameJson) { lock (m_Lock) GetOrAddUser(_userId).Game = (JsonObject)JsonNode.Parse(_gameJson); }

        public string GetGame(string _userId)
        {
            lock (m_Lock)
            {
                User user;
                return m_Users.TryGetValue(_userId, out user) && user.Game != null ? Json(user.Game) : null;
            }
        }

        public void AddNews(string _newsJson) { lock (m_Lock) m_News.Add(JsonNode.Parse(_newsJson)); }

        //------------------------------------------------------------------------------------------
        // HTTP

        private void AcceptLoop()
        {
            while (!m_Stopped)
            {
                TcpClient client;
                try { client = m_Listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient _client)
        {
            try
            {
                using (_client)
                using (NetworkStream stream = _client.GetStream())
                {
                    stream.ReadTimeout = 10000;
                    StringBuilder head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        int b = stream.ReadByte();
                        if (b < 0) return;
                        head.Append((char)b);
                    }
                    string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] requestLine = lines[0].Split(' ');
                    string method = requestLine[0], target = requestLine.Length > 1 ? requestLine[1] : "/", host = "";
                    int length = 0;
                    foreach (string line in lines.Skip(1))
                    {
                        int colon = line.IndexOf(':');
                        if (colon < 0) continue;
                        string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                        if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) length = int.Parse(value);
                        if (name.Equals("Host", StringComparison.OrdinalIgnoreCase)) host = value;
                    }
                    byte[] body = new byte[length];
                    // Only a Content-Length body is read here; a chunked request body, which
                    // HTTP/1.1 servers must accept, is left unread and its form comes out empty.
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    // A CONNECT gets 501 here, where an HTTP proxy would open a tunnel, so
                    // requests the game makes over https cannot pass through this proxy.
                    if (method == "CONNECT")
                    {
                        Respond(stream, "501 Not Implemented", Encoding.UTF8.GetBytes("no tunnels"));
                        return;
                    }
                    // An absolute URI (proxy request) carries its host; a plain one takes the Host header.
                    if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    {
                        int slash = target.IndexOf('/', 7);
                        host = slash < 0 ? target.Substring(7) : target.Substring(7, slash - 7);
                        target = slash < 0 ? "/" : target.Substring(slash);
                    }
                    int q = target.IndexOf('?');
                    string path = q < 0 ? target : target.Substring(0, q), query = q < 0 ? "" : target.Substring(q + 1);
                    Call call = new Call { Method = method, Path = path, Query = query, Form = Decode(Encoding.UTF8.GetString(body)) };
                    byte[] answer;
                    string status = "200 OK";
                    lock (m_Lock)
                    {
                        m_Calls.Add(call);
                        answer = Dispatch(call, "http://" + host, Decode(query));
                    }
                    if (answer == null)
                    {
                        status = "404 Not Found";
                        answer = new byte[0];
                    }
                    Respond(stream, status, answer);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e.Message);
            }
        }

        private static void Respond(Stream _stream, string _status, byte[] _body)
        {
            // Every answer closes the connection, so each request needs a new one, unlike the
            // HTTP/1.1 default of keeping the connection open.
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + _status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                + _body.Length + "\r\nConnection: close\r\n\r\n");
            _stream.Write(head, 0, head.Length);
            _stream.Write(_body, 0, _body.Length);
            _stream.Flush();
        }

        private static Dictionary<string, string> Decode(string _form)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string pair in _form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
                result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return result;
        }

        //------------------------------------------------------------------------------------------
        // Services

        private byte[] Dispatch(Call _call, string _origin, Dictionary<string, string> _query)
        {
            string file = _call.Path.Substring(_call.Path.LastIndexOf('/') + 1);
            string text;
            User user = Session(Get(_query, "sid"));
            switch (file)
            {
                case "get_service.php":
                    // The services stay where the game asked: the request's base (path up to the file).
                    string basePath = _call.Path.Substring(0, _call.Path.Length - file.Length).TrimEnd('/') + "/";
                    text = Json(new JsonObject { ["url"] = _origin + basePath, ["ovr"] = true });
                    break;
                case "user_info.php": text = UserInfo(Get(_query, "cmd"), user, _call.Form, _origin); break;
                case "friends.php": text = user == null ? "-32" : Friends(user, Get(_query, "cmd"), Get(_query, "id")); break;
                case "get_news.php": text = Json(new JsonArray(m_News.Select(n => n.DeepClone()).ToArray())); break;
                case "gameService.php": text = GameService(_call.Form); break;
                case "errorLogService.php":
                    string msg = Get(_call.Form, "msg");
                    if (Md5(msg + LogSalt) != Get(_call.Form, "sum")) { text = "-1"; break; }
                    foreach (JsonNode entry in (JsonArray)JsonNode.Parse(msg)) m_Log.Add(Json(entry));
                    text = "1";
                    break;
                case "mobilepay.php": text = Payment(_call.Form); break;
                default:
                    return file.EndsWith(".png") || file.EndsWith(".jpg") ? s_Png : null; // avatars
            }
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// An "ok" credits the package's RC to the paying user's save, once per receipt.
        /// </summary>
        private string Payment(IReadOnlyDictionary<string, string> _form)
        {
            User user;
            int rc;
            if (PaymentAnswer == "ok" && m_Users.TryGetValue(Get(_form, "user") ?? "", out user)
                && PaymentPackages.TryGetValue(Get(_form, "packid") ?? "", out rc) && m_PaidReceipts.Add(Get(_form, "request") ?? ""))
            {
                if (user.Game == null) user.Game = new JsonObject();
                JsonObject player = user.Game["d"] as JsonObject;
                if (player == null) user.Game["d"] = player = new JsonObject();
                player["rc"] = (player["rc"] != null ? (int)player["rc"] : 0) + rc;
            }
            return PaymentAnswer;
        }

        /// <summary>
        /// Each product's RC from Assets/Resources/Data/payment_packages.xml; none without it.
        /// </summary>
        private static Dictionary<string, int> LoadPaymentPackages()
        {
            Dictionary<string, int> packages = new Dictionary<string, int>();
            string file = DataFile("payment_packages.xml");
            if (file != null)
                foreach (XElement product in XDocument.Load(file).Root.Elements("packagelist").Elements())
                    packages[(string)product.Attribute("id")] = (int)product.Attribute("rc");
            return packages;
        }

        /// <summary>
        /// The file _name in Assets/Resources/Data/, the Assets folder found as the engine stand-in finds it (walking up
        /// from the working directory, else from the program's folder); null without it.
        /// </summary>
        private static string DataFile(string _name)
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string file = Path.Combine(dir.FullName, "Assets", "Resources", "Data", _name);
                    if (File.Exists(file)) return file;
                }
            return null;
        }

        private string UserInfo(string _cmd, User _user, IReadOnlyDictionary<string, string> _form, string _origin)
        {
            if (_cmd == "delete")
            {
                if (_user == null) return "-32";
                m_Users.Remove(_user.Id);
                foreach (string sid in m_Sessions.Where(s => s.Value == _user.Id).Select(s => s.Key).ToList()) m_Sessions.Remove(sid);
                foreach (string key in m_FriendStates.Keys.Where(k => k.Split('|').Contains(_user.Id)).ToList()) m_FriendStates.Remove(key);
                return "1";
            }
            string p = Get(_form, "p");
            if (Md5(p + UserInfoSalt) != Get(_form, "s")) return "-1";
            JsonObject request = (JsonObject)JsonNode.Parse(p);
            string token = Str(request["t"]), udid = Str(request["udid"]);
            User byToken = token == null ? null : m_Users.Values.FirstOrDefault(u => u.Token == token);
            User byDevice = udid == null ? null : m_Users.Values.FirstOrDefault(u => u.Udid == udid);
            if (_cmd == "link")
            {
                // The device's anonymous account becomes the portal account of the token.
                if (token == null || byDevice == null) return "-54";
                if (byToken != null && byToken != byDevice) return "-55";
                MakePortalUser(byDevice, token);
                return "1";
            }
            if (_cmd != "getdata") return "-1";
            User user = token != null ? byToken : byDevice;
            if (user == null && token == null && udid == null) return "-10";
            if (user == null)
            {
                user = GetOrAddUser((m_NextId++).ToString());
                user.Udid = udid;
                if (NewUserGame != null) user.Game = (JsonObject)JsonNode.Parse(NewUserGame);
                user.BonusClaim = NewUserBonusClaim;
                user.BonusLevel = NewUserBonusLevel;
                user.LastUpd = NewUserLastUpdate;
                if (token != null) MakePortalUser(user, token);
            }
            if (user.Img == null) user.Img = _origin + "/img/avatar_" + user.Id + ".png";
            string sessionId = Guid.NewGuid().ToString("N");
            m_Sessions[sessionId] = user.Id;
            JsonObject answer = new JsonObject { ["id"] = user.Id, ["img"] = user.Img, ["sid"] = sessionId };
            if (user.Token != null)
            {
                answer["portalid"] = user.PortalId;
                answer["name"] = user.Name;
            }
            return Json(answer);
        }

        private static void MakePortalUser(User _user, string _token)
        {
            _user.Token = _token;
            _user.PortalId = _user.Id;
            if (_user.Name == null) _user.Name = "Player " + _user.Id;
        }

        private string Friends(User _user, string _cmd, string _id)
        {
            if (_cmd == "getlist")
            {
                JsonArray list = new JsonArray();
                foreach (User other in m_Users.Values)
                    if (other != _user && State(_user.Id, other.Id) != NoRelation) list.Add(FriendJson(_user, other));
                return Json(list);
            }
            User friend;
            if (_id == null || !m_Users.TryGetValue(_id, out friend)) return "-11";
            if (friend == _user) return "-20";
            int state = State(_user.Id, friend.Id);
            switch (_cmd)
            {
                case "add":
                    if (state == 1) return "-13";
                    if (state == 2) return "-14";
                    if (state == 3) return "-15";
                    if (state == 5) return "-17";
                    SetState(_user.Id, friend.Id, 2);
                    break;
                case "accept":
                case "reject":
                    if (state != 3) return "-19";
                    SetState(_user.Id, friend.Id, _cmd == "accept" ? 1 : 4);
                    break;
                case "delete":
                    if (state == NoRelation) return "-19";
                    SetState(_user.Id, friend.Id, NoRelation);
                    break;
                default:
                    return "-1";
            }
            return Json(FriendJson(_user, friend));
        }

        private JsonObject FriendJson(User _user, User _other)
        {
            int xp;
            JsonObject player = _other.Game == null ? null : _other.Game["d"] as JsonObject;
            int.TryParse(player == null ? null : Str(player["xp"]), out xp);
            JsonObject friend = new JsonObject { ["id"] = _other.Id, ["img"] = _other.Img ?? "", ["st"] = State(_user.Id, _other.Id), ["x"] = 1, ["xp"] = xp,
                ["v"] = m_Helps.Count(h => h.Helper == _user.Id && h.Owner == _other.Id) };
            if (_other.Name != null) friend["name"] = _other.Name;
            return friend;
        }

        private string GameService(IReadOnlyDictionary<string, string> _form)
        {
            string msg = Get(_form, "msg");
            JsonObject request = null;
            try { request = JsonNode.Parse(msg ?? "") as JsonObject; }
            catch (JsonException) { }
            JsonNode data;
            User user = null;
            if (request == null || Md5(msg + GameServiceSalt) != Get(_form, "sum")) data = -1;
            else if ((user = Session(Str(request["sid"]))) == null) data = -32;
            else data = GameRequest(user, Str(request["t"]), request["d"] as JsonObject ?? new JsonObject());
            if (user != null) user.LastReq = Now();
            JsonObject answer = new JsonObject { ["seq"] = request == null ? "" : Str(request["seq"]), ["data"] = data };
            string escaped = Uri.EscapeDataString(Json(answer));
            string sum = Md5(escaped + GameServiceSalt);
            return Json(new JsonObject { ["msg"] = escaped, ["sum"] = BreakChecksum ? Md5(sum) : sum });
        }

        private JsonNode GameRequest(User _user, string _type, JsonObject _data)
        {
            int now = Now();
            if (_user.Game == null) _user.Game = DefaultGame();
            switch (_type)
            {
                case "si":
                    JsonObject signIn = (JsonObject)_user.Game.DeepClone();
                    signIn["keep_alive"] = 30;
                    signIn["sync"] = 2;
                    signIn["now"] = now;
                    signIn["last_upd"] = _user.LastUpd;
                    signIn["last_req"] = _user.LastReq;
                    signIn["last_login"] = _user.LastLogin;
                    signIn["dlb_last_claim"] = _user.BonusClaim;
                    signIn["dlb_level"] = _user.BonusLevel;
                    signIn["registered"] = _user.Registered;
                    Help[] visits = m_Helps.Where(h => h.Owner == _user.Id && h.Time >= _user.LastLogin).ToArray();
                    if (visits.Length > 0) signIn["visits"] = new JsonObject { ["visitors"] = new JsonArray(visits.Select(h => h.Helper).Distinct().Select(v => (JsonNode)v).ToArray()), ["r"] = Gained(visits) };
                    _user.LastLogin = now;
                    return signIn;
                case "upd":
                    foreach (KeyValuePair<string, JsonNode> section in _data)
                    {
                        JsonArray entries = section.Value as JsonArray;
                        if (entries == null) continue;
                        foreach (JsonObject entry in entries.OfType<JsonObject>())
                            Update(_user, section.Key, entry, now);
                    }
                    _user.LastUpd = now;
                    return 0;
                case "rfh":
                    User other;
                    if (!m_Users.TryGetValue(Str(_data["id"]) ?? "", out other)) return -11;
                    if (other.Game == null) other.Game = DefaultGame();
                    JsonArray helps = new JsonArray();
                    foreach (Help help in m_Helps.Where(h => h.Helper == _user.Id && h.Owner == other.Id))
                    {
                        JsonObject action = (JsonObject)help.Node.DeepClone();
                        action["c"] = false;
                        action["h"] = help.Helper;
                        helps.Add(action);
                    }
                    return new JsonObject { ["g"] = other.Game.DeepClone(), ["v"] = helps };
                case "kpa":
                    List<JsonNode> inbox;
                    JsonArray transfers = new JsonArray();
                    if (m_Transfers.TryGetValue(_user.Id, out inbox)) foreach (JsonNode t in inbox) transfers.Add(t);
                    m_Transfers.Remove(_user.Id);
                    return new JsonObject { ["now"] = now, ["t"] = transfers };
            }
            return -1;
        }

        /// <summary>
        /// What the helps brought their owner: the resources each help action carries ("r", as the game's
        /// CResourceItemData: type "t", sub type "s", amount "a"), summed by type and sub type.
        /// </summary>
        private static JsonArray Gained(IEnumerable<Help> _helps)
        {
            JsonArray gained = new JsonArray();
            foreach (var type in _helps.SelectMany(h => (h.Node["r"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                .GroupBy(r => new { t = Str(r["t"]), s = Str(r["s"]) }))
            {
                JsonObject item = new JsonObject { ["t"] = int.Parse(type.Key.t), ["a"] = type.Sum(r => int.Parse(Str(r["a"]))) };
                if (type.Key.s != null) item["s"] = int.Parse(type.Key.s);
                gained.Add(item);
            }
            return gained;
        }

        /// <summary>One entry of an "upd" section: merged into the save, or kept as KPI, transfer or help action.</summary>
        private void Update(User _user, string _section, JsonObject _entry, int _now)
        {
            JsonObject game = _user.Game;
            switch (_section)
            {
                case "d": case "h": case "x": case "st":
                    JsonObject single = game[_section] as JsonObject;
                    if (single == null) game[_section] = single = new JsonObject();
                    Merge(single, _entry);
                    return;
                case "k":
                    m_Kpis.Add(_user.Id + " " + Json(_entry));
                    JsonObject kpi = _entry["d"] as JsonObject;
                    if (Str(_entry["t"]) == QuestCompletedKpi && kpi != null && Str(kpi["q"]) == DailyBonusQuestId && Str(kpi["c"]) == "1")
                    {
                        // The daily bonus claimed: the game's rule (CGameLogic.HandleOnQuestEnded) takes the next level
                        // round the levels, or level 0 when whole days were left out between the last claim and this sign-in.
                        _user.BonusLevel = _user.LastLogin - _user.BonusClaim >= 2 * 24 * 60 * 60 ? 0 : (_user.BonusLevel + 1) % s_BonusLevels;
                        _user.BonusClaim = _now;
                    }
                    return;
                case "t":
                    string receiver = Str(_entry["rp"]) ?? "";
                    if (!m_Transfers.ContainsKey(receiver)) m_Transfers[receiver] = new List<JsonNode>();
                    m_Transfers[receiver].Add(_entry.DeepClone());
                    return;
                case "v":
                    m_Helps.Add(new Help { Helper = _user.Id, Owner = Str(_entry["o"]), Node = (JsonObject)_entry.DeepClone(), Time = _now });
                    return;
            }
            // List sections: entries are keyed by uid (inventory by item id); a destroyed one is removed.
            string key = _section == "i" ? "i" : "u";
            JsonArray list = game[_section] as JsonArray;
            if (list == null) game[_section] = list = new JsonArray();
            JsonObject old = list.OfType<JsonObject>().FirstOrDefault(o => Str(o[key]) == Str(_entry[key]));
            bool destroyed = ((_section == "b" || _section == "s") && Str(_entry["i"]) == "-1") || (_section == "p" && Str(_entry["s"]) == "-1")
                || (_section == "i" && Str(_entry["c"]) == "0") || (_section == "g" && _entry.ContainsKey("d"));
            if (destroyed) { if (old != null) list.Remove(old); }
            else if (old != null) Merge(old, _entry);
            else list.Add(_entry.DeepClone());
        }

        private static void Merge(JsonObject _target, JsonObject _diff)
        {
            foreach (KeyValuePair<string, JsonNode> kv in _diff)
            {
                // A quest's or achievement's empty node map keeps the one held (as the game reads it).
                JsonObject nodes = kv.Value as JsonObject;
                if (kv.Key == "n" && nodes != null && nodes.Count == 0) continue;
                _target[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
            }
        }

        /// <summary>
        /// A new player's game: default data set 0 (Assets/**/Resources/Data/C*Manager_default_0.bytes under the
        /// working directory, the repo root for the start), else empty.
        /// </summary>
        private static JsonObject DefaultGame()
        {
            JsonObject game = new JsonObject();
            string assets = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            if (!Directory.Exists(assets)) return game;
            foreach (string file in Directory.GetFiles(assets, "C*Manager_default_0.bytes", SearchOption.AllDirectories))
            {
                JsonObject data = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
                string name = Path.GetFileName(file);
                if (data == null) continue;
                if (name.StartsWith("CPlayerManager")) game["d"] = data;
                else if (name.StartsWith("CHarborManager")) game["h"] = data;
                else foreach (KeyValuePair<string, JsonNode> kv in data) game[kv.Key] = kv.Value.DeepClone();
            }
            return game;
        }

        //------------------------------------------------------------------------------------------
        // Helpers

        private User GetOrAddUser(string _id)
        {
            User user;
            if (!m_Users.TryGetValue(_id, out user)) m_Users[_id] = user = new User { Id = _id, Registered = Now() };
            return user;
        }

        private User Session(string _sid)
        {
            string id;
            User user;
            return _sid != null && m_Sessions.TryGetValue(_sid, out id) && m_Users.TryGetValue(id, out user) ? user : null;
        }

        private int State(string _user, string _other)
        {
            int state;
            return m_FriendStates.TryGetValue(_user + "|" + _other, out state) ? state : NoRelation;
        }

        private void SetState(string _user, string _other, int _state)
        {
            m_FriendStates[_user + "|" + _other] = _state;
            m_FriendStates[_other + "|" + _user] = s_Mirror[_state + 1];
        }

        private static int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        private static string Get(IReadOnlyDictionary<string, string> _values, string _key)
        {
            string value;
            return _values.TryGetValue(_key, out value) ? value : null;
        }

        private static string Str(JsonNode _node) { return _node == null ? null : _node.ToString(); }

        private static string Json(JsonNode _node) { return _node.ToJsonString(s_Json); }

        private static string Md5(string _text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(_text))).Replace("-", "").ToLowerInvariant();
        }
    }

    public static class Program
    {
        public static void Main(string[] _args)
        {
            int port = 0;
            int at = Array.IndexOf(_args, "--port");
            if (at >= 0 && at + 1 < _args.Length) port = int.Parse(_args[at + 1]);
            GameServer server = GameServer.Start(port);
            Console.WriteLine(server.ProxyUrl);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
