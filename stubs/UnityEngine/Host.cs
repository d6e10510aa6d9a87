// Stand-in for the Unity player loop. Host is what a host program (the example, the tests) uses in
// place of the engine: register scene builders, set the data folder, run frames, press and hold
// keys, set touch sticks, register resources, mark prefab assets and learn of quit and opened URLs.
// Internally it sends Unity's messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy, physics and network messages) and runs coroutines, deferred destroys and
// scene loads in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pending_destroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<SceneLoad> pending_loads = new List<SceneLoad>();
        static readonly List<UI.Button> pending_clicks = new List<UI.Button>();
        static readonly Dictionary<string, Object[]> resources = new Dictionary<string, Object[]>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static List<GameObject> building;

        /// <summary>Set by Application.Quit; the host decides what to do with it.</summary>
        public static bool QuitRequested;
        public static readonly List<string> OpenedURLs = new List<string>();
        public static event Action<string> URLOpened;
        public static event Action Quit;
        /// <summary>Called at the start of every frame (the networking stand-in delivers messages here).</summary>
        public static event Action BeforeFrame;
        public static string CurrentScene { get; private set; }

        class SceneLoad { public string name; public bool additive; public AsyncOperation op; public int frames; }

        // ---- host API ----
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void SetDataPath(string dir)
        {
            System.IO.Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
            PlayerPrefs.Reload();
        }

        /// <summary>Loads the first scene at once, as the player does at start.</summary>
        public static void Start(string scene) { LoadScene(scene, false); }

        public static void Frame()
        {
            Input.NextFrame();
            BeforeFrame?.Invoke();
            RunStarts();
            // FixedUpdate and the physics step run exactly once per Frame here. Unity runs them
            // zero or more times per rendered frame, depending on elapsed time and the fixed
            // timestep.
            Broadcast("FixedUpdate");
            Physics.Step();
            RunStarts();
            RunClicks();
            Broadcast("Update");
            RunCoroutines(false);
            RunStarts();
            Broadcast("LateUpdate");
            RunCoroutines(true);
            foreach (Object o in pending_destroy.ToList()) DestroyNow(o);
            pending_destroy.Clear();
            RunLoads();
            Time.Advance();
        }

        public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }

        /// <summary>Presses or releases a key; it counts from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
        public static KeyCode ParseKey(string name) { return Input.Parse(name); }

        /// <summary>What the player's finger does on a touch stick (Control Freak).</summary>
        public static void SetStick(string stick, string axis, float value) { TouchStick.Set(stick, axis, value); }

        public static void RegisterResource(string path, params Object[] assets) { resources[path] = assets; }
        internal static Object[] GetResources(string path) { return resources.TryGetValue(path, out Object[] r) ? r : new Object[0]; }

        /// <summary>Makes a built object a prefab asset: outside the scene, no messages, not found.</summary>
        public static T Prefab<T>(T obj) where T : Object
        {
            GameObject go = obj as GameObject ?? (obj as Component).gameObject;
            ChangeActivation(go, () => go.prefab = true);
            return obj;
        }

        /// <summary>Clicks a uGUI button as a player would: only an active, interactable one. The
        /// click is handled in the next frame's Update, as the EventSystem does.</summary>
        public static bool Click(UI.Button button)
        {
            if (!Clickable(button)) return false;
            pending_clicks.Add(button);
            return true;
        }

        static bool Clickable(UI.Button button) { return button && button.isActiveAndEnabled && button.interactable; }

        static void RunClicks()
        {
            List<UI.Button> clicks = pending_clicks.ToList();
            pending_clicks.Clear();
            foreach (UI.Button button in clicks.Where(Clickable)) button.onClick.Invoke();
        }

        /// <summary>Asks every active behaviour to draw its gizmos (as the editor's scene view does).</summary>
        public static void DrawGizmos() { Broadcast("OnDrawGizmos", false); }

        /// <summary>Forgets the whole world: objects, scenes, time, keys, prefs cache (for tests).</summary>
        public static void Reset()
        {
            objects.Clear(); coroutines.Clear(); pending_destroy.Clear(); pending_loads.Clear(); pending_clicks.Clear();
            scenes.Clear(); resources.Clear(); OpenedURLs.Clear();
            QuitRequested = false; Quit = null; URLOpened = null; BeforeFrame = null; CurrentScene = null;
            Network.Reset();
            Time.Reset(); Input.Reset(); Physics.Reset(); TouchStick.Reset();
            PlayerPrefs.Reload();
        }

        // ---- application ----
        internal static void RequestQuit() { QuitRequested = true; PlayerPrefs.Save(); Quit?.Invoke(); }
        internal static void OpenURL(string url) { OpenedURLs.Add(url); URLOpened?.Invoke(url); }

        internal static AsyncOperation RequestLoad(string name, bool additive, bool async)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            SceneLoad load = new SceneLoad { name = name, additive = additive, op = async ? new AsyncOperation() : null };
            pending_loads.Add(load);
            return load.op;
        }

        static void RunLoads()
        {
            List<SceneLoad> loads = pending_loads.ToList();
            int forced = loads.FindLastIndex(l => l.op == null);   // LoadLevel completes the async loads asked for before it
            for (int i = 0; i < loads.Count; i++)
            {
                SceneLoad load = loads[i];
                // An async load here finishes on its fourth pass whatever the scene holds, with
                // progress 0.3, 0.6, 0.9 and then 1, and isDone set. In Unity, the time and
                // progress depend on the actual loading work. A synchronous load queued later in
                // the same frame completes every earlier async load at once.
                if (load.op != null && i > forced && ++load.frames < 4)
                {
                    load.op.progress = Math.Min(0.9f, load.frames * 0.3f);
                    continue;
                }
                pending_loads.Remove(load);
                LoadScene(load.name, load.additive);
                if (load.op != null) { load.op.progress = 1f; load.op.isDone = true; }
            }
        }

        static void LoadScene(string name, bool additive)
        {
            if (!additive)
            {
                CurrentScene = name;
                foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.keep).ToList())
                    DestroyNow(go);
            }
            building = new List<GameObject>();
            try { scenes[name](); }
            finally
            {
                List<GameObject> built = building;
                building = null;
                foreach (GameObject go in built.Where(g => g.transform.parent == null && !g.prefab))
                    ChangeActivation(go, null, true);
            }
        }

        // ---- objects ----
        internal static void Register(GameObject go)
        {
            objects.Add(go);
            building?.Add(go);
        }

        internal static void RegisterTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root)) Register(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.prefab).ToList();
        }

        internal static List<Object> LiveObjects(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in SceneObjects().Where(g => g.activeInHierarchy))
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
            }
            return found;
        }

        internal static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.gameObject.name == parts[i];
                }
                if (match && (!rooted || t.parent == null)) return go;
            }
            return null;
        }

        static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            return list;
        }

        /// <summary>Runs a change to the hierarchy or active flags and sends Awake/OnEnable or
        /// OnDisable to every object whose activeInHierarchy it changed.</summary>
        internal static void ChangeActivation(GameObject go, Action change, bool fresh = false)
        {
            List<GameObject> tree = Subtree(go);
            List<bool> before = tree.Select(g => !fresh && g.activeInHierarchy).ToList();
            change?.Invoke();
            if (building != null) return;
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject g = tree[i];
                bool now = g.activeInHierarchy;
                if (now && !before[i]) Activate(g);
                else if (!now && before[i]) Deactivate(g);
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy) continue;
                if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                if (mb.enabled_flag && go.activeInHierarchy) Send(mb, "OnEnable");
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled_flag && !mb.destroyed) Send(mb, "OnDisable");
            coroutines.RemoveAll(co => co.owner.gameObject == go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (building != null || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled_flag) Send(mb, "OnEnable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.awoken && b.gameObject.activeInHierarchy)
                Send(mb, b.enabled_flag ? "OnEnable" : "OnDisable");
        }

        internal static void DestroyLater(Object obj) { if (!pending_destroy.Contains(obj)) pending_destroy.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Subtree(go);
                foreach (GameObject g in tree.Where(g => g.activeInHierarchy)) Deactivate(g);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToList())
                        if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                    coroutines.RemoveAll(co => co.owner == mb);
                }
                comp.gameObject.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        // ---- messages ----
        static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
            return methods[(type, name)] = list.ToArray();
        }

        internal static bool Has(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

        /// <summary>Calls the method of that name with those arguments, as Unity's messages do; an
        /// exception is logged and the frame goes on.</summary>
        internal static void Send(Component c, string name, params object[] args)
        {
            foreach (MethodInfo m in Methods(c.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] call;
                if (ps.Length == args.Length && ps.Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(x => x)) call = args;
                else if (ps.Length == 0) call = new object[0];
                else continue;
                try
                {
                    object result = m.Invoke(c, call);
                    if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
        }

        internal static void SendToObject(GameObject go, string name, params object[] args)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) Send(c, name, args);
        }

        /// <summary>Sends a message to every active behaviour in the scene (network events).</summary>
        public static void SendToAll(string name, params object[] args)
        {
            foreach (GameObject go in SceneObjects()) SendToObject(go, name, args);
        }

        static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour mb && mb.awoken && mb.isActiveAndEnabled) yield return mb;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours().ToList())
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
        }

        static void Broadcast(string name, bool needs_start = true)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours().ToList())
                if ((mb.started || !needs_start) && mb.isActiveAndEnabled && Has(mb, name)) Send(mb, name);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }


        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; coroutines.Remove(co); return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true; coroutines.Remove(co);
                return;
            }
            object wait = co.routine.Current;
            co.frame = Time.frameCount;
            if (wait is WaitForSeconds w) co.until = Time.time + w.seconds;
            if (wait is IEnumerator nested) wait = StartCoroutine(co.owner, nested);
            co.wait = wait;
        }

        static void RunCoroutines(bool end_of_frame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                bool ready;
                switch (co.wait)
                {
                    case WaitForEndOfFrame _: ready = end_of_frame; break;
                    case WaitForSeconds _: ready = !end_of_frame && Time.time >= co.until - 1e-4f; break;
                    case AsyncOperation a: ready = !end_of_frame && a.isDone; break;
                    case Coroutine c: ready = !end_of_frame && (c.done || !coroutines.Contains(c)); break;
                    default: ready = !end_of_frame && co.frame < Time.frameCount; break;
                }
                if (ready) Step(co);
            }
        }
    }
}
