// Stand-in for UnityEngine.Events (Unity engine): UnityAction and UnityEvent with runtime listeners and persistent (prefab-wired) calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Persistent calls (method by name on a target, set by the prefab loader) run first on Invoke, then runtime listeners.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>One prefab-wired call. A fixed argument is kept as an Object or as invariant text, so Instantiate copies it.</summary>
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string method;
            public bool hasArg;
            public Object objectArg;
            public string textArg;

            internal object Arg(Type t)
            {
                if (!hasArg) return null;
                if (objectArg != null || textArg == null) return Convert(objectArg, t);
                if (t == typeof(string)) return textArg;
                if (t.IsEnum) return Enum.Parse(t, textArg, true);
                if (typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(textArg, t, CultureInfo.InvariantCulture);
                return Newtonsoft.Json.Linq.JToken.Parse(textArg).ToObject(t);
            }
        }

        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Listeners;

        /// <summary>Hook for the prefab loader: on Invoke, calls <paramref name="method"/> (public or private) on
        /// <paramref name="target"/> with <paramref name="arg"/> if given, else with the event's arguments, else with none.</summary>
        internal void AddPersistentCall(Object target, string method, object arg)
        {
            if (m_PersistentCalls == null) m_PersistentCalls = new List<PersistentCall>();
            var call = new PersistentCall { target = target, method = method, hasArg = arg != null };
            if (arg is Newtonsoft.Json.Linq.JValue jv) arg = jv.Value;
            if (arg is Object o) call.objectArg = o;
            else if (arg is Newtonsoft.Json.Linq.JToken tok) call.textArg = tok.ToString(Newtonsoft.Json.Formatting.None);
            else if (arg != null) call.textArg = System.Convert.ToString(arg, CultureInfo.InvariantCulture);
            m_PersistentCalls.Add(call);
        }

        private protected void AddDelegate(Delegate d) { if (d == null) return; (m_Listeners ??= new List<Delegate>()).Add(d); }
        /// <summary>
        /// Unity's RemoveListener removes every registration of the listener; List.Remove here
        /// drops only the first, so a listener added twice still runs once after one removal.
        /// </summary>
        private protected void RemoveDelegate(Delegate d) { m_Listeners?.Remove(d); }
        public void RemoveAllListeners() { m_Listeners?.Clear(); }

        /// <summary>Runs the persistent calls and returns the runtime listeners to call (a snapshot).</summary>
        private protected Delegate[] RunPersistentCalls(object[] args)
        {
            if (m_PersistentCalls != null)
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                    InvokePersistent(call, args);
            return m_Listeners == null ? Array.Empty<Delegate>() : m_Listeners.ToArray();
        }

        static void InvokePersistent(PersistentCall call, object[] args)
        {
            if (call.target == null || string.IsNullOrEmpty(call.method)) return;
            object target = call.target;
            MethodInfo m = FindMethod(target.GetType(), call.method, call.hasArg, args);
            if (m == null && target is GameObject go)
                foreach (Component c in go.GetComponents<Component>())
                    if ((m = FindMethod(c.GetType(), call.method, call.hasArg, args)) != null) { target = c; break; }
            if (m == null)
            {
                Debug.LogWarning("UnityEvent: no method " + call.method + " on " + call.target);
                return;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] pass = ps.Length == 0 ? null
                : !call.hasArg && Fits(ps, args) ? args : new[] { call.Arg(ps[0].ParameterType) };
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, pass, null);
        }

        static MethodInfo FindMethod(Type type, string name, bool hasArg, object[] args)
        {
            MethodInfo none = null, one = null;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.ContainsGenericParameters) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (!hasArg && args.Length > 0 && Fits(ps, args)) return m;
                    if (ps.Length == 0) none ??= m;
                    else if (ps.Length == 1) one ??= m;
                }
            return hasArg ? one ?? none : none ?? one;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }

        static object Convert(Object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (v is GameObject go && typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            if (v is Component c && t == typeof(GameObject)) return c.gameObject;
            return v;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() { foreach (UnityAction d in RunPersistentCalls(Array.Empty<object>())) d(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in RunPersistentCalls(new object[] { arg0 })) d(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in RunPersistentCalls(new object[] { arg0, arg1 })) d(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> d in RunPersistentCalls(new object[] { arg0, arg1, arg2 })) d(arg0, arg1, arg2); }
    }
}
