// Stand-in for the Unity engine's runtime loop, with the hooks the start and the tests drive it by; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Where printed lines go.</summary>
        public static TextWriter Out = Console.Out;
        /// <summary>Builds the named scene; returns false if unknown.</summary>
        public static Func<string, bool> SceneBuilder;
        /// <summary>Folder that Resources.Load reads files from (may be null).</summary>
        public static string ResourcesFolder;

        internal const float Step = 1f / 30f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> assets = new List<Object>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<KeyValuePair<string, bool>> levelQueue = new List<KeyValuePair<string, bool>>();
        static readonly List<KeyValuePair<string, bool>> nextFrameLevels = new List<KeyValuePair<string, bool>>();
        static readonly List<Component> pendingWake = new List<Component>();
        static int building, loading;

        internal class Inv { public MonoBehaviour mb; public string name; public float at, rate; }

        /// <summary>Writes "[tag] text" as one line.</summary>
        public static void Print(string tag, string text) { Out.WriteLine("[" + tag + "] " + text); }

        /// <summary>Serves an asset to Resources.Load; a GameObject becomes a prefab (out of the scene, no messages).</summary>
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            if (asset is GameObject) MakeAsset((GameObject)asset);
        }

        /// <summary>A new prefab object: not in the scene; it and what is parented under it get no messages.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            MakeAsset(go);
            return go;
        }

        /// <summary>Like Application.LoadLevel, applied immediately.</summary>
        public static void LoadFirstScene(string name) { Load(name, false); }

        public static void Click(string label) { GUILayout.pending.Add(label); }
        public static void PressKey(string name) { Input.pendingKeys.Add(name.ToLowerInvariant()); }
        /// <summary>Sends a message to the scripts of every active object, as the player sends OnApplicationPause.</summary>
        public static void Broadcast(string message, object value)
        {
            foreach (GameObject go in objects.ToArray()) Send(go, message, value, true, SendMessageOptions.DontRequireReceiver);
        }
        public static void Touch(int fingerId, TouchPhase phase, Vector2 position)
        {
            Input.pendingTouches.Add(new Touch { fingerId = fingerId, phase = phase, position = position });
        }

        /// <summary>Runs frames until that much simulated (unscaled) time passed.</summary>
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / Step - 1e-3); n > 0; n--) Frame();
        }

        /// <summary>Runs exactly one frame.</summary>
        public static void Frame()
        {
            levelQueue.AddRange(nextFrameLevels);
            nextFrameLevels.Clear();
            Time.Advance();
            Input.Begin();
            MonoBehaviour[] snap = scripts.ToArray();
            foreach (MonoBehaviour mb in snap)
                if (Live(mb) && !mb.started)
                {
                    mb.started = true;
                    IEnumerator e = Call(mb, "Start") as IEnumerator;
                    if (e != null) StartCoroutine(mb, e);
                }
            // FixedUpdate runs exactly once per frame here, just before a physics step of
            // Time.deltaTime; Unity runs it zero or more times per frame on its own fixed
            // timestep, separate from the frame time.
            Each(snap, "FixedUpdate");
            Physics.Simulate(Time.deltaTime);
            Each(snap, "Update");
            RunInvokes();
            RunRoutines(false);
            Each(snap, "LateUpdate");
            foreach (GameObject go in objects.ToArray())
                if (go.activeSelf)
                    foreach (Component c in go.comps.ToArray())
                    {
                        if (c is Animation && ((Animation)c).enabled) ((Animation)c).Tick(Time.deltaTime);
                        else if (c is AudioSource) ((AudioSource)c).Tick(Step);
                        else if (c is Camera && ((Camera)c).enabled) Each(go.comps.ToArray(), "OnPostRender");
                    }
            GUILayout.Begin();
            Each(snap, "OnGUI");
            GUILayout.End();
            RunRoutines(true);
            foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
                if (Time.time >= d.Value) { destroyQueue.Remove(d); Kill(d.Key); }
            while (levelQueue.Count > 0)
            {
                KeyValuePair<string, bool> l = levelQueue[0];
                levelQueue.RemoveAt(0);
                Load(l.Key, l.Value);
            }
        }

        /// <summary>Destroys every scene object and clears the runtime state; registered resources stay.</summary>
        public static void Reset()
        {
            building = loading = 0;
            pendingWake.Clear();
            nextFrameLevels.Clear();
            foreach (GameObject go in objects.ToArray()) if (go.tr.par == null) Kill(go);
            objects.Clear(); scripts.Clear(); routines.Clear(); invokes.Clear(); destroyQueue.Clear(); levelQueue.Clear();
            Time.Reset(); Input.Reset(); GUILayout.Reset(); Physics.Reset(); PlayerPrefs.Reset();
            assets.Clear();
            foreach (Object o in resources.Values) if (o is GameObject) MakeAsset((GameObject)o); else assets.Add(o);
            // The random generator is reseeded with 1 on every reset, so random values repeat from
            // run to run; Unity's Random starts from a seed that differs per launch.
            Random.rng = new System.Random(1);
            Application.level = "";
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.sleepTimeout = 0;
            AudioListener.volume = 1f;
        }

        // As in Unity, the last level asked for in a frame is the one loaded; an additive load asked for while a
        // level loads is applied at the end of the next frame.
        internal static void QueueLevel(string name, bool additive)
        {
            if (!additive) levelQueue.Clear();
            (additive && loading > 0 ? nextFrameLevels : levelQueue).Add(new KeyValuePair<string, bool>(name, additive));
        }

        static void Load(string name, bool additive)
        {
            if (!additive)
            {
                // The current scene is torn down before the builder reports whether the name is
                // known, so an unknown level leaves an emptied scene behind; Unity logs the error
                // and keeps the loaded scene.
                foreach (GameObject go in objects.ToArray()) if (go.tr.par == null && !go.keep) Kill(go);
                Application.level = name;
                Time.levelStart = Time.t;
                GUILayout.Reset();
            }
            Print("scene", name);
            bool ok;
            building++;
            loading++;
            try { ok = SceneBuilder != null && SceneBuilder(name); }
            finally { building--; }
            Component[] woken = pendingWake.ToArray();
            pendingWake.Clear();
            foreach (Component c in woken) if (c.go.activeSelf) Wake(c);
            loading--;
            if (!ok) Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene table");
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.go.activeSelf; }

        static void Each(Component[] list, string message)
        {
            foreach (Component c in list)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && Live(mb) && mb.started) Call(mb, message);
            }
        }

        // Wakes a component on an active object: Awake and OnEnable for scripts; deferred while a scene is built.
        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed || c.go.asset) return;
            if (building > 0) { if (!pendingWake.Contains(c)) pendingWake.Add(c); return; }
            c.awoken = true;
            c.Wake();
        }

        internal static void MakeAsset(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            if (!assets.Contains(go)) assets.Add(go);
            foreach (Component c in go.comps) if (c is MonoBehaviour) scripts.Remove((MonoBehaviour)c);
            pendingWake.RemoveAll(c => ReferenceEquals(c.go, go));
            foreach (Transform k in go.tr.kids) MakeAsset(k.go);
        }

        // ---- messages ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // The script's own method (private, protected or public, inherited too) with that many parameters.
        internal static MethodInfo Method(Type t, string name, int argc)
        {
            Dictionary<string, MethodInfo> d;
            if (!methods.TryGetValue(t, out d)) methods[t] = d = new Dictionary<string, MethodInfo>();
            string key = name + "/" + argc;
            MethodInfo m;
            if (d.TryGetValue(key, out m)) return m;
            for (Type x = t; m == null && x != null && x.Assembly != typeof(Engine).Assembly; x = x.BaseType)
                foreach (MethodInfo mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == argc) { m = mi; break; }
            return d[key] = m;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name, 0);
            return m == null ? null : Run(mb, m, null);
        }

        static object Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (Exception e) { Report(mb.GetType().Name + "." + m.Name, e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
            return null;
        }

        // A script's exception is printed and the loop goes on, as Unity does.
        static void Report(string where, Exception e)
        {
            string at = e.StackTrace == null ? null : e.StackTrace.Split('\n')[0].Trim();
            Print("exception", where + ": " + e.Message + (at == null ? "" : " -- " + at));
        }

        internal static void Send(GameObject go, string name, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeSelf)
                foreach (Component c in go.comps.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed) continue;
                    MethodInfo m = Method(mb.GetType(), name, hasArg ? 1 : 0) ?? Method(mb.GetType(), name, hasArg ? 0 : 1);
                    if (m == null) continue;
                    received = true;
                    Run(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            routines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    string n = top.GetType().Name;
                    int a = n.IndexOf('<'), b = n.IndexOf('>');
                    Report(co.owner.GetType().Name + "." + (a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n), e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                co.wait = y;
                if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.go.activeSelf) co.done = true;
                if (!co.done)
                {
                    object w = co.wait;
                    bool ready = endOfFrame ? w is WaitForEndOfFrame
                        : !(w is WaitForEndOfFrame) && co.frame < Time.frameCount &&
                          (w is WaitForSeconds ? Time.time >= co.until : w is Coroutine ? ((Coroutine)w).done : !(w is WWW) || ((WWW)w).isDone);
                    if (ready) Advance(co);
                }
                if (co.done) routines.Remove(co);
            }
        }

        static void RunInvokes()
        {
            foreach (Inv i in invokes.ToArray())
            {
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.at) continue;
                if (i.rate < 0) invokes.Remove(i); else i.at += i.rate;
                if (Method(i.mb.GetType(), i.name, 0) == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                else Call(i.mb, i.name);
            }
        }

        // ---- destroy, find, instantiate ----
        internal static void Kill(Object o)
        {
            if (!o) return;
            GameObject go = o as GameObject;
            Component c = o as Component;
            if (go != null)
            {
                foreach (Transform k in go.tr.kids.ToArray()) Kill(k.go);
                foreach (Component gc in go.comps.ToArray()) Kill(gc);
                go.destroyed = true;
                if (go.tr.par != null) go.tr.par.kids.Remove(go.tr);
                objects.Remove(go);
                assets.Remove(go);
            }
            else if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    if (mb.enabled && mb.go.activeSelf) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.go.comps.Remove(c);
                if (mb != null) scripts.Remove(mb);
            }
            else
            {
                o.destroyed = true;
                assets.Remove(o);
            }
        }

        // Active scene objects and their components; with all, also inactive ones and assets.
        internal static Object[] FindAll(Type type, bool all)
        {
            List<Object> found = new List<Object>();
            List<Object> pool = new List<Object>(objects);
            if (all) pool.AddRange(assets);
            foreach (Object o in pool)
            {
                GameObject go = o as GameObject;
                if (go != null && !all && !go.activeSelf) continue;
                if (type.IsInstanceOfType(o)) found.Add(o);
                if (go != null) foreach (Component c in go.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        // By name, or by a path "a/b" ("/a/b" starts at a root).
        internal static GameObject FindObject(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in objects)
                if (go.activeSelf && go.name == parts[0] && (!rootOnly || go.tr.par == null))
                {
                    if (parts.Length == 1) return go;
                    Transform t = go.tr.Find(parts[1]);
                    if (t != null && t.go.activeSelf) return t.go;
                }
            return null;
        }

        // Instantiate: copies the object tree with its components' serialized fields; references inside the
        // tree point to the copies. Awake runs on the copies.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (root == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<GameObject> gos = new List<GameObject>();
            Gather(root, gos);
            List<Component> comps = new List<Component>();
            foreach (GameObject g in gos)
            {
                GameObject n = new GameObject(g.name, true) { layer = g.layer, tag = g.tag, activeSelf = g.activeSelf };
                map[g] = n;
                foreach (Component c in g.comps)
                {
                    Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.go = n;
                    n.comps.Add(nc);
                    if (nc is Transform) n.tr = (Transform)nc;
                    map[c] = nc;
                    comps.Add(c);
                }
            }
            foreach (Component c in comps) CopyFields(c, map[c], map, 0);
            foreach (GameObject g in gos)
            {
                GameObject n = (GameObject)map[g];
                if (g == (object)root)
                {
                    n.tr.lp = position ?? g.tr.position;
                    n.tr.lr = rotation ?? g.tr.rotation;
                    n.name = g.name + "(Clone)";
                }
                else
                {
                    n.tr.par = (Transform)map[g.tr.par];
                    n.tr.par.kids.Add(n.tr);
                }
                objects.Add(n);
                foreach (Component c in n.comps) if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            }
            foreach (GameObject g in gos)
            {
                GameObject n = (GameObject)map[g];
                if (n.activeSelf) foreach (Component c in n.comps.ToArray()) Wake(c);
            }
            return map[original];
        }

        static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform k in go.tr.kids) Gather(k.go, into);
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity would serialize: the stand-in's own fields, and the scripts' public or
        // [SerializeField] fields of serializable types.
        static FieldInfo[] Fields(Type t)
        {
            FieldInfo[] fs;
            if (fieldCache.TryGetValue(t, out fs)) return fs;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (x.Assembly != typeof(Engine).Assembly &&
                        (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !Serializable(f.FieldType))) continue;
                    list.Add(f);
                }
            return fieldCache[t] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Engine).Assembly
                || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            Object o = v as Object;
            if (o != null) { Object c; return map.TryGetValue(o, out c) ? c : o; }
            Type t = v.GetType();
            Array a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) n.Add(CloneValue(x, map, depth));
                return n;
            }
            if (v is IDictionary)
            {
                IDictionary n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry x in (IDictionary)v) n.Add(x.Key, CloneValue(x.Value, map, depth));
                return n;
            }
            if (depth >= 7 || !Serializable(t) || t.Assembly == typeof(object).Assembly) return v;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
