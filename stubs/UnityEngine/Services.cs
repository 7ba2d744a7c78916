// Stands in for the Unity engine (UnityEngine): Application, Debug, Resources, TextAsset, PlayerPrefs, WWW/WWWForm, SystemInfo, Profiler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15, MetroPlayerX86 = 18,
        WP8Player = 20, BlackBerryPlayer = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, XboxOne = 27
    }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, Hungarian = 18
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public sealed partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        private static LogCallback s_LogCallback;
        internal static string s_LoadedLevelName = "";
        internal static int s_LoadedLevel;
        private static readonly List<string> s_Levels = new List<string> { "" };

        /// <summary>
        /// Always reports WindowsPlayer, whatever the host system; Unity reports the platform the
        /// game is actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        /// <summary>
        /// Always false in this stub; Unity returns true when running inside the Unity editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isLoadingLevel { get { return EngineLoop.IsLoadingLevel; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static string dataPath { get { return Resources.RootPath ?? AppContext.BaseDirectory; } }
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // Uses the UNITY_PERSISTENT_DATA_PATH environment variable, or else a folder under
                // the system temp directory, and creates it on each read; Unity picks a
                // platform-specific folder based on company and product name.
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Always reports a local area network connection; Unity reports the device's real
        /// reachability, including NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        private static int LevelIndex(string name)
        {
            int i = s_Levels.IndexOf(name);
            if (i < 0) { s_Levels.Add(name); i = s_Levels.Count - 1; }
            return i;
        }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.QueueLevel(name, LevelIndex(name), false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineLoop.QueueLevel(name, LevelIndex(name), true); }
        public static void Quit() { EngineLoop.QuitRequested = true; }
        /// <summary>
        /// Only writes the URL to the log; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Does nothing here; Unity calls the named function in the hosting web page when running
        /// in the web player.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }
        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = s_LogCallback;
            if (cb != null) cb(condition, stackTrace, type);
        }
    }

    public sealed partial class Debug
    {
        private static void Write(LogType type, string message, string stackTrace)
        {
            string line = type == LogType.Log ? message : type + ": " + message;
            if (type == LogType.Log) Console.WriteLine(line); else Console.Error.WriteLine(line);
            Application.CallLogCallback(message, stackTrace ?? Environment.StackTrace, type);
        }
        private static string Str(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Write(LogType.Log, Str(message), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
        public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
        /// <summary>
        /// Empty in this stub; Unity pauses the editor when this is called.
        /// </summary>
        public static void Break() { }
        /// <summary>
        /// Both DrawRay overloads draw nothing here; Unity draws the ray as a line in the editor's
        /// Scene view for the given duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }

    public sealed partial class Profiler
    {
        /// <summary>
        /// BeginSample and EndSample record nothing in this stub; Unity marks a named sample that
        /// shows up in the Profiler.
        /// </summary>
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                bool bom = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(m_Bytes, 3, m_Bytes.Length - 3) : Encoding.UTF8.GetString(m_Bytes);
            }
        }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    /// <summary>Loads assets from every Assets/**/Resources/ folder: text files as TextAsset, .prefab placeholders as GameObject templates,
    /// art files (.png .mat .wav ...) as blank placeholders of their asset type.</summary>
    public sealed partial class Resources
    {
        private static string s_Root;
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        /// <summary>The Assets folder; found walking up from the current directory, else from the application base directory.</summary>
        public static string RootPath
        {
            get { return s_Root ?? (s_Root = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory)); }
            set { s_Root = value; s_Cache.Clear(); }
        }
        private static string FindAssets(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }
        private static IEnumerable<string> ResourceFolders()
        {
            string root = RootPath;
            if (root == null) return new string[0];
            IEnumerable<string> dirs = Directory.EnumerateDirectories(root, "Resources", SearchOption.AllDirectories);
            return Path.GetFileName(root) == "Resources" ? new[] { root }.Concat(dirs) : dirs;
        }

        private static Object LoadFile(string file)
        {
            Object o;
            if (s_Cache.TryGetValue(file, out o) && !ReferenceEquals(o, null) && !o.m_Destroyed) return o;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".meta": return null;
                case ".prefab": o = Prefab.Build(file); break;
                // Image files become blank 2x2 textures without reading the file, so pixel data
                // and size differ from Unity, which loads the imported image.
                case ".png": case ".jpg": case ".tga": case ".psd": o = new Texture2D(2, 2); break;
                // Materials get a null shader and audio, animation and font files become empty
                // objects; Unity loads their imported contents.
                case ".mat": o = new Material((Shader)null); break;
                case ".wav": case ".ogg": case ".mp3": o = new AudioClip(); break;
                case ".anim": o = new AnimationClip(); break;
                case ".fontsettings": o = new Font(); break;
                default: o = new TextAsset(File.ReadAllBytes(file)); break;
            }
            o.name = Path.GetFileNameWithoutExtension(file);
            s_Cache[file] = o;
            return o;
        }
        private static bool Fits(Object o, Type type) { return type == null || type == typeof(Object) || type.IsInstanceOfType(o); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            foreach (string folder in ResourceFolders())
            {
                string full = Path.Combine(folder, path);
                string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir, stem + ".*").OrderBy(x => x, StringComparer.Ordinal))
                {
                    if (Path.GetFileNameWithoutExtension(f) != stem) continue;
                    Object o = LoadFile(f);
                    if (o != null && Fits(o, systemTypeInstance)) return o;
                }
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            foreach (string folder in ResourceFolders())
            {
                string dir = Path.Combine(folder, path.Replace('\\', '/').Trim('/'));
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    Object o = LoadFile(f);
                    if (o != null && Fits(o, systemTypeInstance)) found.Add(o);
                }
            }
            return found.ToArray();
        }
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            IEnumerable<GameObject> all = EngineLoop.s_Objects.Concat(s_Cache.Values.OfType<GameObject>().SelectMany(g => GameObject.AllTransforms(g.transform).Select(t => t.gameObject)));
            foreach (GameObject go in all.ToArray())
            {
                if (go.m_Destroyed) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            found.AddRange(s_Cache.Values.Where(o => !(o is GameObject) && !ReferenceEquals(o, null) && type.IsInstanceOfType(o)));
            return found.ToArray();
        }
        /// <summary>
        /// Unloads nothing and returns an already finished operation, so everything in the load
        /// cache stays alive; Unity frees assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    /// <summary>Builds a GameObject template from a .prefab placeholder: "component TypeName" lines, indented "member = value" lines under them
    /// (string, int, float, bool, enum; Vector2/Vector3 as "x, y[, z]"; an array as its elements separated by ";"; an asset-typed member takes the
    /// asset's resource path; a GameObject- or component-typed member names an object of the prefab by its child path, "." for the root),
    /// and "child Name" lines: a named child object, holding the component and child lines indented under it.</summary>
    internal static class Prefab
    {
        internal static GameObject Build(string file)
        {
            GameObject go = new GameObject(Path.GetFileNameWithoutExtension(file), true);
            List<KeyValuePair<int, GameObject>> open = new List<KeyValuePair<int, GameObject>>(); // child lines by their indentation
            List<Action> links = new List<Action>(); // members naming objects of the prefab, set once all are built
            Component current = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int indent = raw.Length - raw.TrimStart().Length;
                if (line.StartsWith("component ") || line.StartsWith("child "))
                {
                    while (open.Count > 0 && open[open.Count - 1].Key >= indent) open.RemoveAt(open.Count - 1);
                    GameObject owner = open.Count > 0 ? open[open.Count - 1].Value : go;
                    if (line.StartsWith("child "))
                    {
                        GameObject child = new GameObject(line.Substring(6).Trim(), true);
                        child.transform.m_Parent = owner.transform;
                        owner.transform.m_Children.Add(child.transform);
                        open.Add(new KeyValuePair<int, GameObject>(indent, child));
                        current = null;
                        continue;
                    }
                    string typeName = line.Substring(10).Trim();
                    Type t = Messages.FindType(typeName);
                    if (t == null) throw new InvalidOperationException(file + ": no component type " + typeName);
                    current = owner.GetComponent(t) is Transform ? owner.transform : owner.AddComponent(t);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current == null || eq < 0) throw new InvalidOperationException(file + ": cannot read line '" + raw + "'");
                SetMember(current, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim(), go, links);
            }
            foreach (Action link in links) link();
            return go;
        }

        private static void SetMember(object target, string member, string text, GameObject root, List<Action> links)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(member, flags | System.Reflection.BindingFlags.DeclaredOnly);
                System.Reflection.PropertyInfo p = f == null ? t.GetProperty(member, flags | System.Reflection.BindingFlags.DeclaredOnly) : null;
                if (f == null && (p == null || !p.CanWrite)) continue;
                Type type = f != null ? f.FieldType : p.PropertyType;
                Action<object> set = v => { if (f != null) f.SetValue(target, v); else p.SetValue(target, v); };
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) links.Add(() => set(Find(root, text, type)));
                else set(Parse(type, text));
                return;
            }
            throw new InvalidOperationException("no field or property " + member + " on " + target.GetType().Name);
        }

        private static object Find(GameObject root, string path, Type type)
        {
            Transform t = root.transform;
            if (path != ".")
                foreach (string name in path.Split('/'))
                {
                    t = t.m_Children.FirstOrDefault(c => c.m_GameObject.name == name);
                    if (t == null) throw new InvalidOperationException(root.name + ": no object " + path);
                }
            return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
        }

        private static object Parse(Type type, string text)
        {
            if (type == typeof(string)) return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type.IsArray)
            {
                string[] items = text.Length == 0 ? new string[0] : text.Split(';');
                Array a = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Parse(type.GetElementType(), items[i].Trim()), i);
                return a;
            }
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                float[] v = text.Split(',').Select(x => float.Parse(x.Trim(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(Parse(typeof(string), text).ToString(), type);
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(text, type); // an asset reference (e.g. a TextAsset), named by its resource path
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Kept in the file PlayerPrefs.txt under Application.persistentDataPath.</summary>
    public sealed partial class PlayerPrefs
    {
        private static Dictionary<string, string> s_Values;
        private static string s_File;

        private static Dictionary<string, string> Values
        {
            get
            {
                // Values are kept in a tab-separated text file and the whole file is rewritten on
                // every Set or DeleteKey; Unity on Windows keeps PlayerPrefs in the registry and
                // writes them to disk on Save or on quit.
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_Values != null && file == s_File) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return s_Values;
            }
        }
        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        private static void Set(string key, string value) { Values[key] = value; Save(); }
        private static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v = Get(key); return v != null && v[0] == 's' ? v.Substring(1) : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key); return v != null && v[0] == 'i' ? int.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save()
        {
            Dictionary<string, string> v = Values;
            File.WriteAllLines(s_File, v.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
    }

    public sealed partial class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string[]> m_Files = new List<string[]>();
        private readonly List<byte[]> m_FileData = new List<byte[]>();
        private readonly string m_Boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Files.Count > 0 ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }
        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                if (m_Files.Count == 0)
                {
                    for (int i = 0; i < m_Fields.Count; i++)
                        write((i > 0 ? "&" : "") + WWW.EscapeURL(m_Fields[i].Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Fields[i].Value)));
                    return ms.ToArray();
                }
                foreach (KeyValuePair<string, byte[]> f in m_Fields)
                {
                    write("--" + m_Boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n");
                    ms.Write(f.Value, 0, f.Value.Length); write("\r\n");
                }
                for (int i = 0; i < m_Files.Count; i++)
                {
                    write("--" + m_Boundary + "\r\nContent-Type: " + m_Files[i][2] + "\r\nContent-disposition: form-data; name=\"" + m_Files[i][0] + "\"; filename=\"" + m_Files[i][1] + "\"\r\n\r\n");
                    ms.Write(m_FileData[i], 0, m_FileData[i].Length); write("\r\n");
                }
                write("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>HTTP over System.Net.Http; the proxy comes from the http_proxy environment variable read at each request.</summary>
    public sealed partial class WWW : IDisposable
    {
        internal static int s_Pending;
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        private readonly System.Threading.CancellationTokenSource m_Cancel = new System.Threading.CancellationTokenSource();

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            System.Threading.Interlocked.Increment(ref s_Pending);
            System.Threading.Tasks.Task.Run(() => Fetch(url, postData, headers));
        }

        private void Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpClientHandler handler = new HttpClientHandler { UseProxy = false };
                string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
                if (!string.IsNullOrEmpty(proxy)) { handler.Proxy = new WebProxy(proxy); handler.UseProxy = true; }
                using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
                {
                    HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    string contentType = "application/x-www-form-urlencoded";
                    if (postData != null) req.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                            else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    using (HttpResponseMessage resp = client.SendAsync(req, m_Cancel.Token).GetAwaiter().GetResult())
                    {
                        byte[] body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers.Concat(resp.Content.Headers)) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        rh["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        m_ResponseHeaders = rh;
                        m_Bytes = body;
                        if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
            finally
            {
                m_Done = true;
                System.Threading.Interlocked.Decrement(ref s_Pending);
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
        public int size { get { return bytes.Length; } }
        /// <summary>
        /// Jumps straight from 0 to 1 when the request finishes; Unity reports intermediate
        /// download progress.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// Only cancels a request that is still pending and frees nothing else; Unity also aborts
        /// the download and releases the request's resources.
        /// </summary>
        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }

        private const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                if (b == ' ') sb.Append('+');
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
                else bytes.AddRange(e.GetBytes(c.ToString()));
            }
            return e.GetString(bytes.ToArray());
        }
    }

    public sealed partial class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] h = System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return string.Concat(h.Select(b => b.ToString("x2")));
            }
        }
        /// <summary>
        /// Always returns "PC"; Unity reports the model of the actual device.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }
}
