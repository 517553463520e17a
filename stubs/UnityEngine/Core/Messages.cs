// Stand-in for the Unity engine's script messages: finds Awake/Update/… by reflection and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> s_NoArg = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived method of that name taking no parameters, public or private, anywhere in the chain.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            lock (s_NoArg)
            {
                if (s_NoArg.TryGetValue((type, name), out MethodInfo mi)) return mi;
                for (Type t = type; t != null && mi == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) { mi = m; break; }
                s_NoArg[(type, name)] = mi;
                return mi;
            }
        }

        internal static bool Has(Type type, string name) => Find(type, name) != null;

        /// <summary>A method of that name taking no parameter or one that accepts <paramref name="arg"/>.</summary>
        internal static MethodInfo FindWithArg(Type type, string name, object arg, out bool takesArg)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { takesArg = true; return m; }
                    if (ps.Length == 0) { takesArg = false; return m; }
                }
            takesArg = false;
            return null;
        }

        /// <summary>Calls a message if the object has it; exceptions are logged. A returned IEnumerator runs as a coroutine.</summary>
        internal static bool Send(Object target, string name)
        {
            MethodInfo mi = Find(target.GetType(), name);
            if (mi == null) return false;
            Call(target, mi, null);
            return true;
        }

        /// <summary>Calls without starting a returned IEnumerator; exceptions are logged.</summary>
        internal static object CallRaw(Object target, MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception ex) { Debug.LogException(ex, target); return null; }
        }

        internal static object Call(Object target, MethodInfo mi, object[] args)
        {
            try
            {
                object r = mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                return r;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, target);
                return null;
            }
        }

        /// <summary>SendMessage: every component of the GameObject with a matching method gets the call.</summary>
        internal static bool SendTo(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.ComponentsSnapshot())
            {
                if (c == null) continue;
                MethodInfo mi = FindWithArg(c.GetType(), name, value, out bool takesArg);
                if (mi == null) continue;
                any = true;
                Call(c, mi, takesArg ? new[] { value } : null);
            }
            return any;
        }
    }
}
