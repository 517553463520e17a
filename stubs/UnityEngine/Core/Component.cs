// Stand-in for UnityEngine.Component and Behaviour (Unity engine): attachment to a GameObject, lifecycle, forwarding.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_Constructing;
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Started, m_EnableCalled;

        public Component()
        {
            m_GameObject = s_Constructing;
            if (m_GameObject is object) m_IsAsset = m_GameObject.m_IsAsset;
        }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name
        {
            get => m_GameObject is object ? m_GameObject.name : base.name;
            set { if (m_GameObject is object) m_GameObject.name = value; else base.name = value; }
        }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => gameObject.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObject.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => gameObject.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => gameObject.GetComponentsInParent(type, includeInactive);

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.BroadcastMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, null, options);

        // ---- lifecycle ----
        internal virtual bool EnabledFlag => true;

        /// <summary>Its GameObject became active (or it was added to an active one): Awake once, then OnEnable.</summary>
        internal void OnActivated()
        {
            if (m_IsAsset || m_Destroyed) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                EngineLoop.Register(this);
                Messages.Send(this, "Awake");
                if (m_Destroyed || !gameObject.activeInHierarchy) return;
            }
            if (EnabledFlag && !m_EnableCalled)
            {
                m_EnableCalled = true;
                Messages.Send(this, "OnEnable");
            }
        }

        internal void OnDeactivated()
        {
            if (!m_EnableCalled) return;
            m_EnableCalled = false;
            Messages.Send(this, "OnDisable");
        }

        /// <summary>Sends OnDisable/OnDestroy and forgets the component (not its GameObject).</summary>
        internal void DestroyComponent()
        {
            if (m_Destroyed) return;
            OnDeactivated();
            if (m_Awoken && !m_IsAsset) Messages.Send(this, "OnDestroy");
            EngineLoop.Forget(this);
            MarkDestroyed();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            DestroyComponent();
            m_GameObject?.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        internal override bool EnabledFlag => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || m_IsAsset || gameObject is null || !gameObject.activeInHierarchy) return;
                if (value) OnActivated(); else OnDeactivated();
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject is object && gameObject.activeInHierarchy;
    }
}
