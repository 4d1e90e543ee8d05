// Stand-in for the Unity engine API used by the game's scripts (GUILayout, renderers, materials, gizmos); not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal float width = -1, height = -1;
    }

    // GUILayout prints what it shows: a label or button when it was not shown the frame before, a toggle when
    // it appears or changes. A button (or toggle) is pressed by Engine.Click(label) for the next frame.
    public static class GUILayout
    {
        internal static readonly List<string> pending = new List<string>();
        static List<string> clicks = new List<string>();
        static HashSet<string> shown = new HashSet<string>(), shownBefore = new HashSet<string>();

        internal static void Begin() { clicks = new List<string>(pending); pending.Clear(); shown = new HashSet<string>(); }
        internal static void End() { shownBefore = shown; clicks.Clear(); }
        internal static void Reset() { pending.Clear(); clicks.Clear(); shown.Clear(); shownBefore.Clear(); }

        // Labels are compared and printed on one line, with their blanks and line breaks collapsed.
        static string Norm(string text) { return string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)); }
        static void Show(string tag, string text)
        {
            string key = tag + "\n" + text;
            if (shown.Add(key) && !shownBefore.Contains(key)) Engine.Print(tag, text);
        }
        static bool Clicked(string text) { return clicks.RemoveAll(c => Norm(c) == text) > 0; }

        public static void Label(string text, params GUILayoutOption[] options) { Show("label", Norm(text)); }
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            text = Norm(text);
            Show("button", text);
            return Clicked(text);
        }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            text = Norm(text);
            if (Clicked(text)) value = !value;
            Show("toggle", text + ": " + (value ? "on" : "off"));
            return value;
        }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption { width = width }; }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption { height = height }; }
        // Layout groups place nothing: everything is printed in order.
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
    }

    // There is no renderer: gizmos and GL calls draw nothing.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void InvalidateState() { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        // Every shader name is known here: the same Shader object per name.
        public static Shader Find(string name)
        {
            Shader s;
            if (!known.TryGetValue(name, out s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object
    {
        internal int w, h;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;
        public Texture2D(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * w + x] = color; }
        // Uploading to a GPU: the pixels stay in memory.
        public void Apply() { }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Shader shader;
        internal Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        // The stand-in makes no per-object copy for mesh, so both read the same mesh.
        public Mesh sharedMesh { get { return mesh; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared;
        [NonSerialized] bool own;

        // As in Unity, the first use of material(s) gives this renderer its own copies of the shared materials.
        Material[] Mats
        {
            get
            {
                if (shared == null || shared.Length == 0) shared = new[] { new Material() };
                else if (!own) shared = Array.ConvertAll(shared, m => m == null ? null : (Material)Object.Instantiate(m));
                own = true;
                return shared;
            }
        }
        public Material material { get { return Mats[0]; } set { Mats[0] = value; } }
        public Material[] materials { get { return (Material[])Mats.Clone(); } set { shared = (Material[])value.Clone(); own = true; } }
        // The world box of the object's mesh (none: an empty box at its position).
        public Bounds bounds
        {
            get
            {
                MeshFilter f = go.GetComponent<MeshFilter>();
                if (f == null || f.mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds m = f.mesh.bounds;
                Bounds w = new Bounds(transform.TransformPoint(m.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    w.Encapsulate(new Bounds(transform.TransformPoint(new Vector3((i & 1) != 0 ? m.max.x : m.min.x,
                        (i & 2) != 0 ? m.max.y : m.min.y, (i & 4) != 0 ? m.max.z : m.min.z)), Vector3.zero));
                return w;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen;
        Transform[] m_bones = new Transform[0];
        public Transform[] bones { get { return (Transform[])m_bones.Clone(); } set { m_bones = (Transform[])value.Clone(); } }
    }

    // As in Unity, a new line has two points.
    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        internal Color startColor, endColor;
        internal float startWidth, endWidth;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class Light : Behaviour
    {
        public float range = 10f;
    }

    public class LensFlare : Behaviour { }
}
