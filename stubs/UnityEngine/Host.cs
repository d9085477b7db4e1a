// Stand-in for the Unity host: the player loop that a program drives frame by frame (Awake, OnEnable,
// Start, FixedUpdate, trigger contacts, Update, coroutines, Invoke, LateUpdate), scene loading from
// registered builders, Instantiate, and the serialized-field placeholders Unity's loader provides.
// Host itself is not a Unity API: it is how a program or a test plays the part of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> _invokes = new List<InvokeCall>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly HashSet<(int, int)> _contacts = new HashSet<(int, int)>();
        static List<Component> _pending;
        static string _pendingScene;
        internal static bool buildingAsset;
        internal static string activeScene = "";

        class InvokeCall { public MonoBehaviour owner; public string method; public float time, rate; }

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        /// <summary>Destroys every object and clears time, input, coroutines and the PlayerPrefs cache; dataPath sets the save folder.</summary>
        public static void Reset(string dataPath = null)
        {
            if (dataPath != null) Application.SetDataPath(dataPath);
            foreach (GameObject g in _objects.ToArray()) if (g.transform.parent == null) DestroyObject(g);
            _objects.Clear(); _coroutines.Clear(); _invokes.Clear(); _contacts.Clear();
            _pending = null; _pendingScene = null; activeScene = "";
            Time.Reset();
            Input.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>Runs one frame of dt seconds (real time; scaled time advances by dt * timeScale).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            if (_pendingScene != null) LoadPendingScene();
            Time.Advance(dt);
            Input.NextFrame();
            foreach (MonoBehaviour m in Live<MonoBehaviour>())
            {
                if (m.started || !m.isActiveAndEnabled || m.destroyed) continue;
                m.started = true;
                if (Invoke(m, "Start", null) is IEnumerator e) StartCoroutine(m, e);
            }
            // FixedUpdate runs exactly once per Step while time runs, whatever dt is. Unity
            // instead runs it as many times as the fixed timestep fits into the elapsed time,
            // which can be zero or several times per frame.
            if (Time.timeScale > 0)
            {
                Broadcast("FixedUpdate");
                Triggers();
            }
            Broadcast("Update");
            RunCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            RunCoroutines(true);
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (int i = 0, n = (int)Math.Ceiling(seconds / dt - 1e-4); i < n; i++) Step(dt);
        }

        /// <summary>Steps until the condition holds; false when maxSeconds of real time pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < maxSeconds; t += dt)
            {
                if (condition()) return true;
                Step(dt);
            }
            return condition();
        }

        /// <summary>The device sends the app to the background (true) or brings it back (false).</summary>
        public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
        public static void ApplicationFocus(bool focus) => Broadcast("OnApplicationFocus", focus);

        internal static void RequestScene(string name)
        {
            if (!_scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            _pendingScene = name;
        }

        static void LoadPendingScene()
        {
            string name = _pendingScene;
            _pendingScene = null;
            foreach (GameObject g in _objects.ToArray())
                if (g.transform.parent == null && !g.keep && !g.destroyed) DestroyObject(g);
            _contacts.Clear();
            activeScene = name;
            Defer(() => _scenes[name](), true);
            SceneManager.RaiseLoaded(new Scene { name = name });
        }

        internal static void Register(GameObject g) => _objects.Add(g);
        internal static IEnumerable<GameObject> LiveObjects() => _objects.Where(g => !g.destroyed).ToArray();
        static IEnumerable<T> Live<T>() => LiveObjects().SelectMany(g => g.components).OfType<T>().ToArray();

        // ---- lifecycle ----

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (_pending != null) _pending.Add(c);
            else Wake(c);
        }

        static void Defer(Action build, bool fill)
        {
            var outer = _pending;
            _pending = new List<Component>();
            var mine = _pending;
            try
            {
                build();
                if (fill) foreach (Component c in mine.ToArray()) Fill(c, 0);
            }
            finally { _pending = outer; }
            foreach (Component c in mine) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Invoke(c, "Awake", null); }
            if (c is Behaviour b && b.enabled && !c.enableCalled && !c.destroyed) { c.enableCalled = true; Invoke(c, "OnEnable", null); }
        }

        static void Sleep(Component c)
        {
            if (c.enableCalled) { c.enableCalled = false; Invoke(c, "OnDisable", null); }
            if (c is MonoBehaviour m) StopCoroutines(m, x => true);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            foreach (GameObject x in g.SelfAndDescendants(true).ToArray())
                foreach (Component c in x.components.ToArray())
                    if (nowActive) Wake(c); else Sleep(c);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Wake(b);
            else if (b.enableCalled) { b.enableCalled = false; Invoke(b, "OnDisable", null); }
        }

        /// <summary>
        /// Destruction here is immediate: OnDisable and OnDestroy run, children first, and the
        /// object leaves every list during this call. Unity's Object.Destroy defers this work until
        /// after the current frame's update loop.
        /// </summary>
        internal static void DestroyObject(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray()) DestroyObject(child.gameObject);
                foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                g.transform.parent?.children.Remove(g.transform);
                g.destroyed = true;
                _objects.Remove(g);
            }
            else if (obj is Transform t) DestroyObject(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Sleep(c);
            if (c.awoken) Invoke(c, "OnDestroy", null);
            c.destroyed = true;
            _invokes.RemoveAll(i => i.owner == (object)c);
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) break;
            }
            return _methods[(type, name)] = m;
        }

        /// <summary>Calls a Unity message or a method by name; returns its result.</summary>
        public static object Invoke(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            // A missing method returns null without a message. Unity logs an error when an Invoke,
            // or a SendMessage that requires a receiver, finds no such method.
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static void Broadcast(string message, object arg = null)
        {
            foreach (Component c in Live<Component>())
                if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled) && c.awoken)
                    Invoke(c, message, arg);
        }

        internal static void SendMessage(GameObject g, string method, object value)
        {
            foreach (Component c in g.components.ToArray())
                if (!c.destroyed) Invoke(c, method, value);
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                // Unity logs this as an error rather than a warning. Either way the routine never
                // runs, and the returned coroutine counts as done.
                Debug.LogWarning("Coroutine couldn't be started because " + owner.name + " is inactive");
                co.done = true;
                return co;
            }
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in _coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                c.done = true;
                _coroutines.Remove(c);
            }
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext()) { co.stack.Pop(); continue; }
                if (co.done) return;
                co.frame = Time.frameCount;
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y is WaitForSeconds w ? new WaitForSeconds(Time.time + w.seconds) : y;
                return;
            }
            co.done = true;
            _coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed) { _coroutines.Remove(co); continue; }
                object w = co.wait;
                if (!endOfFrame && w == null && co.frame == Time.frameCount) continue;
                bool ready = endOfFrame ? w is WaitForEndOfFrame
                    : w is WaitForSeconds s ? Time.time >= s.seconds
                    : w is Coroutine other ? other.done
                    : !(w is WaitForEndOfFrame);
                if (ready) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
            _invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + time, rate = rate });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            _invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (InvokeCall call in _invokes.ToArray())
            {
                if (!_invokes.Contains(call) || call.time > Time.time) continue;
                if (call.rate > 0) call.time += Math.Max(call.rate, 1e-4f); else _invokes.Remove(call);
                if (!call.owner.destroyed) Invoke(call.owner, call.method, null);
            }
        }

        // ---- trigger contacts ----

        static void Triggers()
        {
            // Only OnTriggerEnter is sent, once per newly overlapping pair; there is no
            // OnTriggerStay or OnTriggerExit. Nothing here looks at isTrigger or at a Rigidbody,
            // both of which Unity needs before it reports trigger contacts.
            Collider[] all = Live<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || !a.Overlaps(b)) continue;
                    var key = (Math.Min(a.id, b.id), Math.Max(a.id, b.id));
                    now.Add(key);
                    if (_contacts.Contains(key)) continue;
                    SendMessage(a.gameObject, "OnTriggerEnter", b);
                    if (!b.destroyed && b.gameObject.activeInHierarchy) SendMessage(b.gameObject, "OnTriggerEnter", a);
                }
            _contacts.Clear();
            _contacts.UnionWith(now);
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Objects that are not in a scene get a shallow MemberwiseClone with a fresh id,
                // so lists and other reference fields stay shared with the original. Unity's
                // Instantiate copies their serialized data instead.
                var copy = (Object)typeof(Object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                typeof(Object).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, new Object().id);
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            Defer(() =>
            {
                root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }, false);
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            bool asset = buildingAsset;
            buildingAsset = false;
            var g = new GameObject(src.name) { tag = src.tag };
            buildingAsset = asset;
            if (src.transform is RectTransform) g.EnsureRectTransform();
            g.SetActive(src.activeSelf);
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components.Where(c => !(c is Transform)).ToArray())
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
                Added(copy);
            }
            foreach (Transform child in src.transform.children.ToArray())
                CopyTree(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform) { if (from is RectTransform a) { var b = (RectTransform)to; b.anchoredPosition = a.anchoredPosition; b.sizeDelta = a.sizeDelta; } return; }
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            foreach (FieldInfo f in Fields(from.GetType(), engine))
                f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array arr && !arr.GetType().GetElementType().IsPrimitive)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            // Arrays are copied, but a List or other reference value is passed on as it is, so the
            // clone shares it with the original. Unity copies serialized lists.
            return value is Array a ? a.Clone() : value;
        }

        /// <summary>Serialized fields: public or [SerializeField] instance fields (all data fields of engine components).</summary>
        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (all || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        // ---- placeholders for serialized references ----

        static readonly Type[] _sceneTypes = { typeof(GameObject), typeof(Transform), typeof(Component) };

        /// <summary>Gives null serialized Object fields a blank placeholder, as Unity's loader would have a reference.</summary>
        static void Fill(Component c, int depth)
        {
            if (c.destroyed || c.GetType().Assembly == typeof(Object).Assembly || depth > 4) return;
            foreach (FieldInfo f in Fields(c.GetType(), false))
            {
                Type t = f.FieldType;
                object value = f.GetValue(c);
                if (t.IsArray)
                {
                    Type e = t.GetElementType();
                    if (value == null) f.SetValue(c, Array.CreateInstance(e, 0));
                    else if (typeof(Object).IsAssignableFrom(e))
                    {
                        var arr = (Array)value;
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) as Object == null) arr.SetValue(Placeholder(c, e, f.Name + i, depth), i);
                    }
                }
                else if (typeof(Object).IsAssignableFrom(t) && value as Object == null)
                    f.SetValue(c, Placeholder(c, t, f.Name, depth));
            }
        }

        static Object Placeholder(Component owner, Type type, string name, int depth)
        {
            if (!_sceneTypes.Any(s => s.IsAssignableFrom(type)))
                return type.IsAbstract ? null : Asset(type, name);
            if (type.IsAbstract || type.IsInterface) return null;
            // The placeholder is a child named after the field under the owner, and array slots
            // add the index, as in items0; an existing child with that name is reused. Unity's
            // loader never adds such objects, and a missing reference there stays null.
            Transform child = owner.transform.children.FirstOrDefault(x => x.name == name);
            GameObject g = child != null ? child.gameObject : new GameObject(name);
            if (child == null) g.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return g;
            if (type == typeof(RectTransform)) return g.EnsureRectTransform();
            if (type == typeof(Transform)) return g.transform;
            Component c = g.GetComponent(type) ?? g.AddComponent(type);
            Fill(c, depth + 1);
            return c;
        }

        internal static Object Asset(Type type, string name)
        {
            var a = (Object)Activator.CreateInstance(type, true);
            a.name = name;
            return a;
        }

        // ---- prefabs ----

        /// <summary>Builds a prefab asset from its text file (format in README: objects, "+ Component", "@ Type.field value").</summary>
        internal static GameObject LoadPrefab(string path, string[] lines)
        {
            bool outer = buildingAsset;
            buildingAsset = true;
            try
            {
                var stack = new List<(int indent, GameObject go)>();
                var made = new List<Component>();
                GameObject root = null;
                foreach (string raw in lines)
                {
                    string line = raw.TrimEnd();
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    int indent = line.Length - line.TrimStart().Length;
                    string text = line.Trim();
                    GameObject current = stack.Count > 0 ? stack[stack.Count - 1].go : null;
                    if (text.StartsWith("+ "))
                        made.Add(current.AddComponent(ComponentType(text.Substring(2).Trim(), path)));
                    else if (text.StartsWith("@ "))
                        SetValue(current, text.Substring(2).Trim(), path);
                    else
                    {
                        string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        var g = new GameObject(parts[0]);
                        foreach (string p in parts.Skip(1))
                            if (p == "inactive") g.SetActive(false);
                            else if (p.StartsWith("tag=")) g.tag = p.Substring(4);
                        while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                        if (stack.Count > 0) g.transform.SetParent(stack[stack.Count - 1].go.transform, false);
                        else root = g;
                        stack.Add((indent, g));
                    }
                }
                foreach (Component c in made) Fill(c, 0);
                return root;
            }
            finally { buildingAsset = outer; }
        }

        static Type ComponentType(string name, string path) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
            ?? throw new ArgumentException(path + ": unknown component " + name);

        static void SetValue(GameObject g, string spec, string path)
        {
            int space = spec.IndexOf(' ');
            string target = spec.Substring(0, space), raw = spec.Substring(space + 1).Trim();
            int dot = target.LastIndexOf('.');
            Component c = g.components.FirstOrDefault(x => x.GetType().Name == target.Substring(0, dot))
                ?? throw new ArgumentException(path + ": no component for " + target);
            string member = target.Substring(dot + 1);
            FieldInfo f = c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            PropertyInfo p = f == null ? c.GetType().GetProperty(member) : null;
            Type type = f?.FieldType ?? p?.PropertyType ?? throw new ArgumentException(path + ": no member " + target);
            object value = Parse(type, raw);
            if (f != null) f.SetValue(c, value); else p.SetValue(c, value);
        }

        static object Parse(Type type, string raw)
        {
            if (type.IsArray && raw.StartsWith("[")) return Array.CreateInstance(type.GetElementType(), int.Parse(raw.Trim('[', ']')));
            if (type.IsEnum) return Enum.Parse(type, raw);
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            float[] n = type == typeof(Vector2) || type == typeof(Vector3) ? raw.Split(',').Select(s => float.Parse(s, inv)).ToArray() : null;
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
            return Convert.ChangeType(raw, type, inv);
        }
    }
}
