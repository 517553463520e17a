// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags, layers, finding, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        Transform m_Transform;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";
        /// <summary>Scene the object belongs to (0 = none/asset, -1 = DontDestroyOnLoad).</summary>
        internal int sceneHandle;
        /// <summary>While above 0 (Instantiate building a copy), adding components sends no messages.</summary>
        internal static int s_Building;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = (Transform)CreateComponent(typeof(Transform));
            m_Components.Add(m_Transform);
            if (!m_IsAsset) sceneHandle = SceneHooks.ActiveSceneHandle();
            if (components != null) foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, unlike Unity, which only accepts layers 0 to 31 and logs an
        /// error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes "Untagged", unlike Unity, which
        /// throws for a tag that is not defined in the project.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool isStatic { get; set; }
        public SceneManagement.Scene scene => new SceneManagement.Scene(sceneHandle);
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is object; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now || m_IsAsset || s_Building > 0) return;
            if (now) ActivateTree(); else DeactivateTree();
        }

        internal void SetActiveSelfSilently(bool value) => m_ActiveSelf = value;

        internal void ActivateTree()
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (!activeInHierarchy || m_Destroyed) return;
                c.OnActivated();
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (activeInHierarchy && child && child.m_GameObject.m_ActiveSelf) child.m_GameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (Component c in m_Components.ToArray())
            {
                c.OnDeactivated();
                if (c is MonoBehaviour mb) EngineLoop.StopCoroutines(mb);
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (child && child.m_GameObject.m_ActiveSelf) child.m_GameObject.DeactivateTree();
        }

        internal void SetSceneHandle(int handle)
        {
            sceneHandle = handle;
            foreach (Transform child in m_Transform.m_Children) child.m_GameObject.SetSceneHandle(handle);
        }

        internal Component[] ComponentsSnapshot() => m_Components.ToArray();

        // ---- components ----
        internal Component CreateComponent(Type t)
        {
            GameObject prev = Component.s_Constructing;
            Component.s_Constructing = this;
            try { return (Component)Activator.CreateInstance(t, true); }
            finally { Component.s_Constructing = prev; }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            // The existing Transform is returned here, unlike Unity, which logs an error and
            // returns null when a second Transform is added.
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) return m_Transform as RectTransform ?? ReplaceTransform();
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && !r.IsAbstract && !r.IsInterface && typeof(Component).IsAssignableFrom(r) && GetComponent(r) == null)
                        AddComponent(r);
            Component c = CreateComponent(componentType);
            c.m_IsAsset = m_IsAsset;
            m_Components.Add(c);
            if (!m_IsAsset && s_Building == 0 && activeInHierarchy) c.OnActivated();
            return c;
        }

        RectTransform ReplaceTransform()
        {
            var rt = (RectTransform)CreateComponent(typeof(RectTransform));
            rt.TakeOver(m_Transform);
            m_Components[0] = rt;
            m_Transform.MarkDestroyed();
            m_Transform = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if ((t.Name == type || t.FullName == type) && !c.m_Destroyed) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();

        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                foreach (GameObject g in child.m_GameObject.Descendants(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (Transform t = m_Transform; t is object; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy) yield return t.m_GameObject;
        }
        static IEnumerable<Component> All(IEnumerable<GameObject> gos) => gos.SelectMany(g => g.m_Components.ToArray()).Where(c => !c.m_Destroyed);

        public T GetComponentInChildren<T>(bool includeInactive = false) => All(Descendants(includeInactive)).OfType<T>().FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => All(Descendants(includeInactive)).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => All(Descendants(includeInactive)).OfType<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => All(Descendants(includeInactive)).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false) => All(Ancestors(includeInactive)).OfType<T>().FirstOrDefault();
        public Component GetComponentInParent(Type type) => All(Ancestors(false)).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => All(Ancestors(includeInactive)).OfType<T>().ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => All(Ancestors(includeInactive)).Where(type.IsInstanceOfType).ToArray();

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject g in Ancestors(true).ToArray()) any |= Messages.SendTo(g, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject g in Descendants(true).Where(g => g.activeInHierarchy).ToArray()) any |= Messages.SendTo(g, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        /// <summary>Live (non-asset, not destroyed) GameObjects in creation order.</summary>
        internal static IEnumerable<GameObject> Live() => s_Live.Values.ToArray().OfType<GameObject>().Where(g => !g.m_IsAsset && !g.m_Destroyed);

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (!name.Contains("/")) return Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts.Skip(1));
            foreach (GameObject g in Live())
            {
                if (g.name != parts[0] || (rooted && g.m_Transform.m_Parent is object)) continue;
                Transform t = rest.Length == 0 ? g.m_Transform : g.m_Transform.Find(rest);
                if (t is object && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives null here, or an empty array from
        /// FindGameObjectsWithTag, unlike Unity, which throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live().FirstOrDefault(g => g.m_Tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live().Where(g => g.m_Tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>A plain GameObject named after the primitive (no mesh or collider here).</summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { var go = new GameObject(type.ToString()); Primitives.Build(go, type); return go; }

        // ---- destruction ----
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (!m_IsAsset && activeInHierarchy) DeactivateTree();
            Transform parent = m_Transform.m_Parent;
            DestroyTree();
            if (parent is object) parent.m_Children.Remove(m_Transform);
        }

        void DestroyTree()
        {
            foreach (Component c in m_Components.ToArray()) c.DestroyComponent();
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.m_GameObject.DestroyTree();
            MarkDestroyed();
        }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
