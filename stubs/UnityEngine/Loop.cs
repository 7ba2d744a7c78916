// Stands in for the Unity engine (UnityEngine): MonoBehaviour, Transform, coroutines, Time and the frame loop the engine runs (EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool IsLive { get { return !m_Destroyed && m_Awoken && isActiveAndEnabled; } }
        internal void DoAwake()
        {
            m_Awoken = true;
            Messages.Send(this, "Awake");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.Start(this, routine, null); }
    }

    public partial class YieldInstruction { }
    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Name;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;
    }
    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public partial class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition), m_LocalScale);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            m_GameObject.ChangeActivation(() =>
            {
                if (m_Parent != null) m_Parent.m_Children.Remove(this);
                m_Parent = p;
                if (p != null) p.m_Children.Add(this);
            });
            if (!worldPositionStays) return;
            position = wp; rotation = wr;
            m_LocalScale = p == null ? ws : Divide(ws, p.lossyScale);
        }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_Children.FirstOrDefault(c => !c.m_Destroyed && c.m_GameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }

    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>The frame loop the engine runs; the start and the tests call it.</summary>
    public static partial class EngineLoop
    {
        internal sealed class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Due; public float Repeat; }
        private sealed class PendingLevel { public string Name; public int Index; public bool Additive; public AsyncOperation Op; }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Queue<PendingLevel> s_PendingLevels = new Queue<PendingLevel>();
        internal static float s_LevelLoadTime;
        private static bool s_QuitSent;

        public static float FrameTime { get; set; } = 1f / 30f;
        public static bool QuitRequested { get; internal set; }
        internal static bool IsLoadingLevel { get { return s_PendingLevels.Count > 0; } }
        /// <summary>Called with a scene's name when it loads, before OnLevelWasLoaded: the host gives the scene's objects here
        /// (scenes are engine assets and are not written).</summary>
        public static event Action<string> LevelLoaded;

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        /// <summary>Runs frames until done() holds (true) or maxFrames ran (false); sleeps a little between frames while a WWW is pending.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                RunFrame();
                if (WWW.s_Pending > 0) System.Threading.Thread.Sleep(5);
            }
            return done();
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            Input.BeginFrame();
            // Each frame advances every clock by the fixed FrameTime (scaled by timeScale for
            // deltaTime and time), whatever time really passed, unlike Unity, where deltaTime and
            // unscaledDeltaTime are measured.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            // realtimeSinceStartup here is the sum of FrameTime over the frames run, so a sleep in
            // RunUntil does not move it, unlike Unity, where it follows the wall clock.
            Time.realtimeSinceStartup += FrameTime;

            RunStarts();
            // The frame sends Update and LateUpdate but never FixedUpdate, unlike Unity, which
            // calls FixedUpdate on its own fixed time step before Update.
            foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (b.IsLive && b.m_Started) Messages.Send(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            RunStarts();
            foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (b.IsLive && b.m_Started) Messages.Send(b, "LateUpdate");
            RunCoroutines(true);
            foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
                if (d.Value <= Time.time) { s_Destroys.Remove(d); DestroyNow(d.Key); }
            while (s_PendingLevels.Count > 0) LoadPendingLevel();
            if (QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                SendToAll("OnApplicationQuit", null, false);
            }
        }

        private static void SendToAll(string message, object arg, bool hasArg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (b.IsLive) Messages.Send(b, message, arg, hasArg);
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too), clears coroutines and Invokes, resets Time and the loaded level.</summary>
        public static void Reset()
        {
            s_Destroys.Clear();
            s_PendingLevels.Clear();
            LevelLoaded = null;
            foreach (GameObject go in s_Objects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            Time.frameCount = 0; Time.deltaTime = 0f; Time.time = 0f; Time.unscaledTime = 0f; Time.unscaledDeltaTime = 0f; Time.realtimeSinceStartup = 0f; Time.timeScale = 1f;
            s_LevelLoadTime = 0f;
            Application.s_LoadedLevelName = ""; Application.s_LoadedLevel = 0;
            QuitRequested = false; s_QuitSent = false;
            Resources.s_Cache.Clear();
            TouchScreenKeyboard.s_Shown = null;
        }

        internal static void QueueDestroy(Object obj, float due)
        {
            if (!s_Destroys.Any(d => ReferenceEquals(d.Key, obj))) s_Destroys.Add(new KeyValuePair<Object, float>(obj, due));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (comp is Transform) { go = comp.gameObject; comp = null; }
            if (go != null)
            {
                List<Transform> all = GameObject.AllTransforms(go.transform).ToList();
                foreach (Transform t in all)
                    foreach (Component c in t.m_GameObject.m_Components.ToArray()) SendDestroyMessages(c);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                foreach (Transform t in all)
                {
                    foreach (Component c in t.m_GameObject.m_Components) Forget(c);
                    t.m_GameObject.m_Destroyed = true;
                    s_Objects.Remove(t.m_GameObject);
                }
            }
            else if (comp != null)
            {
                SendDestroyMessages(comp);
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
                Forget(comp);
            }
            else obj.m_Destroyed = true;
        }

        private static void SendDestroyMessages(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            if (mb.IsLive) Messages.Send(mb, "OnDisable");
            if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            s_Behaviours.Remove(mb);
            s_Invokes.RemoveAll(e => e.Owner == mb);
            StopCoroutines(mb, null);
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Started && b.IsLive) { b.m_Started = true; Messages.Send(b, "Start"); }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Due > Time.time || !s_Invokes.Contains(e)) continue;
                if (e.Repeat >= 0f) e.Due += Mathf.Max(e.Repeat, 0.001f); else s_Invokes.Remove(e);
                if (!e.Owner.m_Destroyed && Messages.Find(e.Owner.GetType(), e.Method, false) != null) Messages.Send(e.Owner, e.Method);
                else if (!e.Owner.m_Destroyed) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_Name = name };
            if (routine == null) { c.m_Done = true; return c; }
            c.m_Stack.Push(routine);
            Step(c);
            if (!c.m_Done) s_Coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && (match == null || match(c))) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        private static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { c.m_Done = true; break; }
                IEnumerator e = c.m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.m_Done = true; break; }
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = e.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) c.m_WaitUntil = Time.time + ws.m_Seconds;
                return;
            }
            s_Coroutines.Remove(c);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            return Time.frameCount > c.m_WaitFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed) { s_Coroutines.Remove(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        internal static AsyncOperation QueueLevel(string name, int index, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            s_PendingLevels.Enqueue(new PendingLevel { Name = name, Index = index, Additive = additive, Op = op });
            return op;
        }

        private static void LoadPendingLevel()
        {
            PendingLevel level = s_PendingLevels.Dequeue();
            if (!level.Additive)
            {
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
                s_LevelLoadTime = Time.time;
            }
            Application.s_LoadedLevelName = level.Name;
            Application.s_LoadedLevel = level.Index;
            level.Op.progress = 1f;
            level.Op.isDone = true;
            if (LevelLoaded != null) LevelLoaded(level.Name);
            SendToAll("OnLevelWasLoaded", level.Index, true);
        }
    }
}
