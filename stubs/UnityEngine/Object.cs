// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Transform and RectTransform, with Unity's null semantics, hierarchy, Find,
// Instantiate (remapping references inside the cloned tree), deferred Destroy and the messages
// that the Host sends. No engine runs behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, where RequireComponent makes AddComponent add the required component as well,
    /// this stub ignores the type it is given, and AddComponent adds only the component that was
    /// asked for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        static int next_id;
        [NonSerialized] internal int id = ++next_id;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string object_name = string.Empty;

        public virtual string name { get { return object_name; } set { object_name = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }

        public static void Destroy(Object obj) { if (obj) Host.DestroyLater(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Host.DestroyNow(obj); }
        /// <summary>
        /// Unlike Unity, which applies DontDestroyOnLoad only to root GameObjects and warns
        /// otherwise, this stub accepts an object anywhere in a hierarchy and marks the root of its
        /// whole tree to be kept.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Host.LiveObjects(type);
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
            return (Object[])array;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return Host.LiveObjects(typeof(T)).Cast<T>().ToArray(); }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active_self = true;
        internal bool keep;
        internal bool prefab;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Transform t = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(t);
            Host.Register(this);
            foreach (Type type in types)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }
        internal GameObject(string name, bool plain) { this.name = name; }

        internal void Attach(Component c) { c.game_object = this; components.Add(c); }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active_self; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active_self) return false;
                return !transform.root.gameObject.prefab;
            }
        }

        public void SetActive(bool value)
        {
            if (active_self == value) return;
            Host.ChangeActivation(this, () => active_self = value);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform) throw new InvalidOperationException("a GameObject has one Transform");
            Attach(c);
            Host.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children) Collect(child, includeInactive, list);
        }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public bool CompareTag(string t) { return tag == t; }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

        public void SendMessage(string method, object value = null) { Host.SendToObject(this, method, value == null ? new object[0] : new[] { value }); }

        public static GameObject Find(string path) { return Host.Find(path); }
        /// <summary>
        /// This stub only compares strings, so a tag that is not defined returns an empty array.
        /// Unity throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject game_object;
        public GameObject gameObject { get { return game_object; } }
        public Transform transform { get { return game_object.transform; } }
        public override string name { get { return game_object.name; } set { game_object.name = value; } }
        public string tag { get { return game_object.tag; } set { game_object.tag = value; } }

        public Component GetComponent(Type type) { return game_object.GetComponent(type); }
        public T GetComponent<T>() { return game_object.GetComponent<T>(); }
        public T[] GetComponents<T>() { return game_object.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return game_object.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return game_object.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInChildren<T>() { return game_object.GetComponentInChildren<T>(); }
        /// <summary>
        /// Unity's GetComponentInParent without an includeInactive argument skips inactive
        /// GameObjects. This stub walks up every parent whether it is active or not.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public bool CompareTag(string t) { return game_object.tag == t; }
        public void SendMessage(string method, object value = null) { game_object.SendMessage(method, value); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabled_flag = true;
        public bool enabled
        {
            get { return enabled_flag; }
            set
            {
                if (enabled_flag == value) return;
                enabled_flag = value;
                Host.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabled_flag && !destroyed && game_object.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parent_t;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parent_t; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parent_t != null) t = t.parent_t; return t; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An out-of-range index here throws the List's ArgumentOutOfRangeException. Unity throws a
        /// UnityException saying the Transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            Host.ChangeActivation(gameObject, () =>
            {
                if (parent_t != null) parent_t.children.Remove(this);
                parent_t = p;
                if (p != null) p.children.Add(this);
            });
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 lossyScale
        {
            get { return parent_t == null ? localScale : Vector3.Scale(parent_t.lossyScale, localScale); }
        }
        public Vector3 position
        {
            get { return parent_t == null ? localPosition : parent_t.TransformPoint(localPosition); }
            set { localPosition = parent_t == null ? value : parent_t.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parent_t == null ? localRotation : parent_t.rotation * localRotation; }
            set { localRotation = parent_t == null ? value : Quaternion.Inverse(parent_t.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void LookAt(Vector3 target)
        {
            Vector3 dir = target - position;
            if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir);
        }
        public void LookAt(Transform target) { LookAt(target.position); }

        /// <summary>Relative path below this transform; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part == string.Empty) continue;
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    /// <summary>Copies a GameObject tree the way Unity's Instantiate does: serialized fields are
    /// copied and references into the copied tree point at the copies.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, o => o);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, null, map);
            root.name = source.name + "(Clone)";
            Func<Object, Object> remap = o => o != null && map.TryGetValue(o, out Object m) ? m : o;
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, remap);
            Transform t = root.transform;
            t.localPosition = position ?? source.transform.position;
            t.localRotation = rotation ?? source.transform.rotation;
            t.localScale = source.transform.lossyScale;
            Host.RegisterTree(root);
            Host.ChangeActivation(root, null, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, active_self = src.active_self };
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).enabled_flag = b.enabled_flag;
            }
            if (parent != null) { go.transform.parent_t = parent; parent.children.Add(go.transform); }
            foreach (Transform child in src.transform.children)
                if (!child.destroyed) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static readonly Assembly stub_assembly = typeof(Object).Assembly;

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap)
        {
            for (Type type = src.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool engine_type = type.Assembly == stub_assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engine_type && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(src);
                    if (value is Events.UnityEventBase ev)
                    {
                        ((Events.UnityEventBase)f.GetValue(dst))?.CopyPersistent(ev, remap);
                        continue;
                    }
                    if (TryCopy(value, f.FieldType, remap, engine_type, out object copy)) f.SetValue(dst, copy);
                }
            }
        }

        static bool TryCopy(object value, Type type, Func<Object, Object> remap, bool engine_type, out object copy)
        {
            copy = value;
            if (value == null || type.IsValueType || value is string) return true;
            if (value is Object o) { copy = remap(o); return true; }
            if (value is Array array)
            {
                Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e = array.GetValue(i);
                    a.SetValue(e is Object eo ? remap(eo) : e, i);
                }
                copy = a;
                return true;
            }
            if (value is IList list && type.IsGenericType && !engine_type)
            {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list) l.Add(e is Object eo ? remap(eo) : e);
                copy = l;
                return true;
            }
            return !engine_type && type.IsSerializable;
        }
    }
}
