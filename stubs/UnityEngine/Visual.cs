// Stands in for the Unity engine (UnityEngine): rendering, camera, physics, audio, animation, input, screen and attributes.
// They hold the values set and draw nothing; the camera keeps its projection maths (screen/viewport/world).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's rendering, physics, audio, animation, input and screen classes, mostly by
    /// storing whatever is set. Camera keeps real projection maths: screen points pass through
    /// pixelRect to viewport points, then through HalfSize and the camera's transform to world
    /// points. Camera.main scans EngineLoop.s_Objects for the first enabled camera on an
    /// undestroyed, active object tagged MainCamera.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TransparencySortMode { Default, Perspective, Orthographic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13 }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    public partial class Renderer : Component
    {
        private Material m_Material;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity gives each renderer its own copy of the shared material on first read of material.
        /// Here material and sharedMaterial are one object, and reading either creates a blank
        /// material when none is set.
        /// </summary>
        public Material material { get { return m_Material ?? (m_Material = new Material((Shader)null)); } set { m_Material = value; } }
        public Material sharedMaterial { get { return material; } set { m_Material = value; } }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class TrailRenderer : Renderer { }
    public partial class MeshFilter : Component
    {
        private Mesh m_Mesh;
        /// <summary>
        /// Unlike Unity, reading mesh does not duplicate sharedMesh; it returns the same object.
        /// sharedMesh stays null until mesh is read or set.
        /// </summary>
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find. Here every name gives a new shader
        /// carrying that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
    public partial class Material : Object
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        private Shader m_Shader;
        /// <summary>Never null, as in the engine: a material without a shader has a blank one.</summary>
        public Shader shader { get { return m_Shader ?? (m_Shader = new Shader { name = "" }); } set { m_Shader = value; } }
        public int renderQueue { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        private T Get<T>(string key, T def) { object v; return m_Props.TryGetValue(key, out v) && v is T ? (T)v : def; }
        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST_offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
    }
    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public partial class Texture2D : Texture
    {
        private Color[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); this.format = format; }
        public TextureFormat format { get; private set; }
        public bool Resize(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[Math.Max(0, width * height)]; return true; }
        /// <summary>
        /// Unity decodes PNG or JPG data and resizes the texture to the image. Here any non-empty
        /// array returns true, and the size and pixels are left unchanged.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }
    public partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        /// <summary>
        /// Unity computes normals from the triangles. Here every normal is a zero vector, one per
        /// vertex.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }
    public partial class Font : Object { }

    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.s_Objects.ToArray())
                    if (!go.m_Destroyed && go.activeInHierarchy && go.tag == "MainCamera")
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }
        /// <summary>
        /// In Unity, current is the camera that is rendering at that moment, or null. Here it is
        /// always the main camera.
        /// </summary>
        public static Camera current { get { return main; } }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } set { } }
        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        /// <summary>
        /// Unity lets aspect be overridden. Here the setter is ignored, so aspect always follows
        /// the pixel size, for example 1024 / 768 ≈ 1.33 with the full-screen rect.
        /// </summary>
        public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } set { } }
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public Matrix4x4 worldToCameraMatrix { get; set; } = Matrix4x4.identity;
        public void ResetProjectionMatrix() { projectionMatrix = Matrix4x4.identity; }
        public void ResetWorldToCameraMatrix() { worldToCameraMatrix = Matrix4x4.identity; }

        /// <summary>Half-extents of the view at distance z in front of the camera.</summary>
        private Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }
        private Vector3 LocalToWorld(Vector3 local) { return transform.position + transform.rotation * local; }
        private Vector3 WorldToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 half = HalfSize(v.z);
            return LocalToWorld(new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, v.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = WorldToLocal(p);
            Vector2 half = HalfSize(local.z);
            return new Vector3(half.x != 0f ? (local.x / half.x + 1f) * 0.5f : 0f, half.y != 0f ? (local.y / half.y + 1f) * 0.5f : 0f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, dir);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
    public partial class Collider : Component
    {
        public bool isTrigger { get; set; }
        /// <summary>Colliders are not simulated: a ray hits nothing.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
    }
    public partial class BoxCollider : Collider { public Vector3 center { get; set; } }
    public partial class MeshCollider : Collider { }
    public static partial class Physics
    {
        /// <summary>
        /// Always misses and returns an empty hit. Unity tests the ray against the scene's
        /// colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
    }

    public partial class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float duration { get; set; } = 5f;
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public bool playOnAwake { get; set; } = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
    public partial class ParticleEmitter : Component
    {
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
    }

    public partial class AnimationClip : Object { }
    public partial class AnimationState
    {
        public string name { get; set; }
    }
    /// <summary>Holds its state; a played clip is reported as playing until stopped.</summary>
    public partial class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        private string m_Playing;
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return m_Playing != null; } }
        public AnimationState this[string name]
        {
            get { AnimationState s; if (!m_States.TryGetValue(name, out s)) m_States[name] = s = new AnimationState { name = name }; return s; }
        }
        /// <summary>
        /// Unity returns false when there is no default clip to play. Here Play always returns true
        /// and marks an unnamed clip as playing.
        /// </summary>
        public bool Play() { m_Playing = clip != null ? clip.name : ""; return true; }
        public AnimationState PlayQueued(string animation) { m_Playing = animation; return this[animation]; }
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode) { return PlayQueued(animation); }
        public void Stop() { m_Playing = null; }
        public IEnumerator GetEnumerator() { return m_States.Values.GetEnumerator(); }
    }

    public partial class AudioClip : Object { }
    public partial class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Unlike Unity, isPlaying becomes true even without a clip, and it stays true until Stop
        /// is called.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
    public partial class AudioListener : Behaviour { }

    public partial class GUIElement : Behaviour { }
    public partial class GUIText : GUIElement
    {
        public string text { get; set; }
    }

    public sealed partial class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
    public sealed partial class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
    public sealed partial class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
    /// <summary>A desktop screen of a fixed size (settable through SetResolution).</summary>
    public sealed partial class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static float dpi { get; internal set; } = 96f;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        /// <summary>
        /// Unity applies a new resolution only at the end of the frame. Here width and height
        /// change at once.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public partial struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }
    /// <summary>No input device: the state is what a test or the start sets through the internal members.</summary>
    public sealed partial class Input
    {
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        internal static readonly HashSet<string> s_Buttons = new HashSet<string>();
        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; }
        public static string inputString { get; internal set; } = "";
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool GetButton(string buttonName) { return s_Buttons.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_ButtonsDown.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return s_ButtonsUp.Contains(buttonName); }
        /// <summary>
        /// Always false, and GetKeyUp below is also always false: no key is ever reported, unlike
        /// Unity, which reads the keyboard.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
    }
    public sealed partial class TouchScreenKeyboard
    {
        public string text { get; set; } = "";
        public bool active { get; set; }
        /// <summary>The keyboard last opened: on screen while active, and what the player types goes into its text.</summary>
        internal static TouchScreenKeyboard s_Shown;
        public static bool visible { get { return s_Shown != null && s_Shown.active; } }
        public static TouchScreenKeyboard Open(string text) { return s_Shown = new TouchScreenKeyboard { text = text, active = true }; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) { return Open(text); }
    }

    public sealed partial class QualitySettings
    {
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        private static int s_Level = 3;
        public static void SetQualityLevel(int index) { s_Level = index; }
    }

    /// <summary>Android's Java bridge: no Java here, every call does nothing and answers the default (an empty object where a Java object is asked for).</summary>
    public partial class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        private static T Answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(); }
        public void Dispose() { }
    }
    public partial class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed partial class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed partial class ContextMenu : Attribute { public ContextMenu(string name) { } }
    /// <summary>Flash-export attributes of Unity 3.5-4.x.</summary>
    [AttributeUsage(AttributeTargets.All)] public sealed partial class NotRenamedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed partial class NotConvertedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
