// Stands in for the Unity engine (UnityEngine): Object (destroyed-means-null, Destroy, Instantiate), GameObject, Component, Behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextId;
        private readonly int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
        private string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyPending;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return m_InstanceId; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() { return m_InstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            obj.m_DestroyPending = true;
            EngineLoop.QueueDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static Object Instantiate(Object original) { return Clone.Instantiate(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = Clone.Instantiate(original, null);
            GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
            if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
            return o;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;
        internal bool m_DontDestroy;
        private Transform m_Transform;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_IsTemplate = template;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!template) EngineLoop.s_Objects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws an exception when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any integer is stored as the layer in this stub; Unity accepts only layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { Transform p = m_Transform.m_Parent; return m_ActiveSelf && (p == null || p.m_GameObject.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            ChangeActivation(() => m_ActiveSelf = value);
        }
        public void SetActiveRecursively(bool state)
        {
            ChangeActivation(() => { foreach (Transform t in AllTransforms(m_Transform)) t.m_GameObject.m_ActiveSelf = state; });
        }
        internal static IEnumerable<Transform> AllTransforms(Transform t)
        {
            yield return t;
            foreach (Transform c in t.m_Children.ToArray())
                foreach (Transform d in AllTransforms(c)) yield return d;
        }

        /// <summary>Runs a change of activity and sends Awake/OnEnable/OnDisable to the behaviours whose state it changed.</summary>
        internal void ChangeActivation(Action change)
        {
            MonoBehaviour[] all = m_IsTemplate ? new MonoBehaviour[0] : GetComponentsInChildren<MonoBehaviour>(true);
            bool[] before = all.Select(b => b.IsLive).ToArray();
            change();
            for (int i = 0; i < all.Length; i++)
            {
                MonoBehaviour b = all[i];
                if (b.m_Destroyed) continue;
                bool goActive = b.m_GameObject.activeInHierarchy;
                if (goActive && !b.m_Awoken) b.DoAwake();
                if (!goActive) EngineLoop.StopCoroutines(b, null);
                bool now = b.IsLive;
                if (now && !before[i]) Messages.Send(b, "OnEnable");
                else if (!now && before[i]) Messages.Send(b, "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            // This stub never checks DisallowMultipleComponent, so a second instance of such a
            // type is still created and attached; Unity refuses to add it and returns null.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_IsTemplate && activeInHierarchy)
            {
                mb.DoAwake();
                if (mb.IsLive) Messages.Send(mb, "OnEnable");
            }
            return c;
        }
        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_IsTemplate) EngineLoop.s_Behaviours.Add(mb);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(m_Transform, type, includeInactive, found);
            return found.ToArray();
        }
        private static void Collect(Transform t, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy) return;
            found.AddRange(t.m_GameObject.GetComponents(type));
            foreach (Transform c in t.m_Children) Collect(c, type, includeInactive, found);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in EngineLoop.s_Objects.ToArray())
                {
                    if (root.m_Destroyed || root.m_Transform.m_Parent != null || root.name != parts[0] || !root.m_ActiveSelf) continue;
                    Transform t = parts.Length > 1 ? root.m_Transform.Find(parts[1]) : root.m_Transform;
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.s_Objects.ToArray())
                if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool active { get { return m_GameObject.active; } set { m_GameObject.active = value; } }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
    }

    public partial class Behaviour : Component
    {
        private bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                MonoBehaviour mb = this as MonoBehaviour;
                bool before = mb != null && mb.IsLive;
                m_Enabled = value;
                if (mb == null || mb.m_Destroyed) return;
                if (mb.IsLive && !before) Messages.Send(mb, "OnEnable");
                else if (!mb.IsLive && before) Messages.Send(mb, "OnDisable");
            }
        }
        internal void SetEnabledSilently(bool value) { m_Enabled = value; }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    /// <summary>Finds and calls the engine's messages (Awake, Update, ...) by reflection, as the engine does.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>The most derived method of that name taking no parameter (or, with withArg, one parameter, else none).</summary>
        internal static MethodInfo Find(Type type, string name, bool withArg = true)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name + (withArg ? "/1" : "/0"));
            MethodInfo m;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out m)) return m;
                for (Type t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= (withArg ? 1 : 0) && !x.IsGenericMethodDefinition)
                        .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                s_Cache[key] = m;
            }
            return m;
        }

        /// <summary>Calls the message if the object has it; an exception is logged, as the engine does.</summary>
        internal static bool Send(Object target, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = Find(target.GetType(), name, hasArg);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
            try
            {
                object r = m.Invoke(target, args);
                IEnumerator routine = r as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Awake, OnEnable and Update included; Unity starts it only for messages that may
                // be coroutines, such as Start, and reports an error for Awake or Update declared
                // that way.
                if (routine != null && mb != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        internal static Type FindType(string name)
        {
            Type t;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out t) && t != null) return t;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name);
                    if (t != null) break;
                }
                s_Types[name] = t;
            }
            return t;
        }
    }

    /// <summary>Instantiate: clones a GameObject tree with its components, copying serialized fields the way the engine does
    /// (public or [SerializeField] fields; references inside the cloned tree point at the clones).</summary>
    internal static class Clone
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map.ToArray())
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
            foreach (KeyValuePair<Object, Object> kv in map.ToArray())
            {
                Transform st = kv.Key as Transform;
                if (st == null) continue;
                Transform ct = (Transform)kv.Value;
                ct.m_LocalPosition = st.m_LocalPosition; ct.m_LocalRotation = st.m_LocalRotation; ct.m_LocalScale = st.m_LocalScale;
            }
            if (srcGo.transform.m_Parent != null && !srcGo.m_IsTemplate)
            {
                clone.transform.m_LocalPosition = srcGo.transform.position; clone.transform.m_LocalRotation = srcGo.transform.rotation;
            }
            if (clone.activeInHierarchy)
                foreach (MonoBehaviour mb in clone.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (mb.m_Destroyed || mb.m_Awoken) continue;
                    mb.DoAwake();
                    if (mb.IsLive) Messages.Send(mb, "OnEnable");
                }
            return original is Component ? map[original] : clone;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false);
            go.tag = src.tag; go.layer = src.layer; go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go; map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)n).SetEnabledSilently(b.enabled);
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(engine ? !f.IsStatic : IsSerialized(f))) continue;
                    object v = CopyValue(f.GetValue(src), map);
                    if (!ReferenceEquals(v, s_Skip)) f.SetValue(dst, v);
                }
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            // A null field value stays null in the clone here; Unity's serializer instead gives a
            // new empty instance for a null field whose type is a plain serializable class, an
            // array or a List.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            Object uo = v as Object;
            if (uo != null) { Object mapped; return map.TryGetValue(uo, out mapped) ? mapped : v; }
            Type type = v.GetType();
            if (type.IsArray)
            {
                Array a = (Array)v, r = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyElement(a.GetValue(i), map), i);
                return r;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)v, r = (IList)Activator.CreateInstance(type);
                foreach (object o in l) r.Add(CopyElement(o, map));
                return r;
            }
            if (type.IsValueType) return v;
            if ((type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object r = Activator.CreateInstance(type, true);
                CopyFields(v, r, map);
                return r;
            }
            return s_Skip;
        }
        private static readonly object s_Skip = new object();
        private static object CopyElement(object v, Dictionary<Object, Object> map)
        {
            object r = CopyValue(v, map);
            return ReferenceEquals(r, s_Skip) ? v : r;
        }

        private sealed class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(Object o) { return o.GetInstanceID(); }
        }
    }
}
