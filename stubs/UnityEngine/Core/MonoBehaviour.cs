// Stand-in for UnityEngine.MonoBehaviour and ScriptableObject (Unity engine): coroutines, Invoke, script assets.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!CanRunCoroutines()) return null;
            return EngineLoop.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            if (!CanRunCoroutines()) return null;
            System.Reflection.MethodInfo mi = Messages.FindWithArg(GetType(), methodName, value, out bool takesArg);
            if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = Messages.CallRaw(this, mi, takesArg ? new[] { value } : null) as IEnumerator;
            return routine == null ? null : EngineLoop.StartCoroutine(this, routine, methodName);
        }
        [Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

        bool CanRunCoroutines()
        {
            if (m_Destroyed) return false;
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return false;
            }
            return true;
        }

        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, c => c.m_Routine == routine);
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(this, c => c == routine);
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutine(this, c => c.m_MethodName == methodName);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
        public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        bool m_Awoken, m_EnableCalled;

        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in SafeTypes(a))
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }
        static Type[] SafeTypes(System.Reflection.Assembly a)
        {
            try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Wake();
            return so;
        }

        /// <summary>Awake then OnEnable, for instances that are not assets.</summary>
        internal void Wake()
        {
            // Asset instances never get Awake or OnEnable here. Unity sends both to a
            // ScriptableObject asset when it loads.
            if (m_IsAsset || m_Awoken) return;
            m_Awoken = true;
            Messages.Send(this, "Awake");
            if (m_Destroyed) return;
            m_EnableCalled = true;
            Messages.Send(this, "OnEnable");
        }

        internal void SendLifecycle(bool destroying)
        {
            if (!m_Awoken) return;
            if (m_EnableCalled) { m_EnableCalled = false; Messages.Send(this, "OnDisable"); }
            if (destroying) Messages.Send(this, "OnDestroy");
        }

        public void SetDirty() { }
    }
}
