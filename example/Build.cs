/*
 * Each helper creates a GameObject, optionally parents it while keeping the local values it sets,
 * and returns that object or the component it added, so calls can nest inside one another. Panel
 * is the base for every UI helper because it gives a RectTransform, while Node and Model give
 * plain transforms with a local position. Button and Also attach persistent click listeners, and
 * Also hands back the same button so several listeners can be chained on one line. Prefab sends a
 * fresh parentless model through Host.Prefab and returns what that call gives back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>Small helpers that build scene objects in code, as the scene files would hold them.</summary>
    static class Build
    {
        public static GameObject Node(GameObject parent, string name, float x = 0, float y = 0, float z = 0, bool active = true)
        {
            GameObject go = new GameObject(name);
            // Passing false for worldPositionStays keeps the local values set next as they are;
            // with a null parent the object stays at the scene root.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            // The position is local, so it is relative to the parent: a child at (-5, 3, 0) under
            // an unrotated, unscaled parent at (0, 0, 30) ends up at world (-5, 3, 30).
            go.transform.localPosition = new Vector3(x, y, z);
            // Inactive nodes and everything under them stay hidden until a script activates them.
            go.SetActive(active);
            return go;
        }

        public static GameObject Root(string name, string tag = "Untagged")
        {
            GameObject go = Node(null, name);
            // Unity throws if the tag is not defined in the project's tag list.
            go.tag = tag;
            return go;
        }

        public static GameObject Panel(GameObject parent, string name, bool active = true)
        {
            // Creating the object with typeof(RectTransform) replaces its Transform with a
            // RectTransform, which UI components such as Text and Button need; no position is set,
            // so the panel sits at its parent's local origin.
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// This cast cannot fail, because Panel always creates its object with a RectTransform.
        /// </summary>
        public static RectTransform List(GameObject parent, string name) { return (RectTransform)Panel(parent, name).transform; }

        public static Text Label(GameObject parent, string name, string text = "")
        {
            Text t = Panel(parent, name).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static T Graphic<T>(GameObject parent, string name) where T : Component { return Panel(parent, name).AddComponent<T>(); }

        /// <summary>A button wired to target.method(args), as the scene's OnClick list does.</summary>
        public static Button Button(GameObject parent, string name, Object target = null, string method = null, params object[] args)
        {
            Button b = Panel(parent, name).AddComponent<Button>();
            // With no target the button gets no listener and method and args are ignored; callers
            // wire such buttons later with Also.
            if (target != null) b.onClick.AddPersistentListener(target, method, args);
            return b;
        }

        /// <summary>
        /// Returning the button lets callers chain several listeners, for example
        /// Button(...).Also(a, ...).Also(b, ...).
        /// </summary>
        public static Button Also(this Button b, Object target, string method, params object[] args)
        {
            b.onClick.AddPersistentListener(target, method, args);
            return b;
        }

        public static GameObject Box(GameObject go, float x, float y, float z, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(x, y, z);
            box.isTrigger = trigger;
            return go;
        }

        public static GameObject Model(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = Node(parent, name, x, y, z);
            // The mesh is new and empty, so the model draws nothing; it only carries the filter
            // and renderer components.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Mobile/Diffuse"));
            return go;
        }

        public static GameObject Prefab(string name)
        {
            GameObject go = Model(null, name);
            return Host.Prefab(go);
        }
    }
}
