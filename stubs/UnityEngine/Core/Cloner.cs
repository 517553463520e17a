// Stand-in for Unity's object cloning (Unity engine): Instantiate copies serialized fields and remaps references.
#pragma warning disable SYSLIB0050 // IsNotSerialized/IsSerializable mirror Unity's serialization rules
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_Stubs = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent is object && !parent) parent = null;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject go:
                    return CloneTree(go, parent, worldSpace, position, rotation, map);
                case Component c:
                    CloneTree(c.gameObject, parent, worldSpace, position, rotation, map);
                    return map[c];
                case ScriptableObject so:
                    var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    copy.m_IsAsset = false;
                    copy.name = so.name + "(Clone)";
                    map[so] = copy;
                    CopySerialized(so, copy, map);
                    copy.Wake();
                    return copy;
                default:
                    Object o = original.ShallowCopy();
                    o.name = original.name + "(Clone)";
                    return o;
            }
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            GameObject root;
            GameObject.s_Building++;
            try
            {
                root = Build(src, map);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
                    if (kv.Key is Component) CopySerialized(kv.Key, kv.Value, map);
                Transform t = root.transform;
                if (parent is object)
                {
                    t.m_Parent = parent;
                    parent.m_Children.Add(t);
                    root.SetSceneHandle(parent.m_GameObject.sceneHandle);
                }
                else root.SetSceneHandle(SceneHooks.ActiveSceneHandle());
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent is null && src.transform.m_Parent is object) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
                else if (parent is object && worldSpace)
                {
                    Transform s = src.transform;
                    t.position = s.position; t.rotation = s.rotation;
                    Vector3 ls = s.lossyScale, ps = parent.lossyScale;
                    t.localScale = new Vector3(ps.x != 0 ? ls.x / ps.x : 0, ps.y != 0 ? ls.y / ps.y : 0, ps.z != 0 ? ls.z / ps.z : 0);
                }
            }
            finally { GameObject.s_Building--; }
            if (root.activeInHierarchy) root.ActivateTree();
            return root;
        }

        /// <summary>New GameObjects and components (fields at their initial values) mirroring the source tree.</summary>
        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name);
            g.m_IsAsset = false;
            g.transform.m_IsAsset = false;
            g.SetActiveSelfSilently(src.activeSelf);
            g.layer = src.layer; g.tag = src.tag; g.hideFlags = src.hideFlags; g.isStatic = src.isStatic;
            if (src.transform is RectTransform) g.AddComponent<RectTransform>();
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = g.CreateComponent(c.GetType());
                cc.m_IsAsset = false;
                g.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cg = Build(child.m_GameObject, map);
                cg.transform.m_Parent = g.transform;
                g.transform.m_Children.Add(cg.transform);
            }
            return g;
        }

        /// <summary>Fields Unity serializes: public or [SerializeField], whole class chain, not static/const/readonly/[NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true))
                            && IsSerializableType(f.FieldType))
                            list.Add(f);
                return s_Fields[type] = list.ToArray();
            }
        }

        /// <summary>Whether Unity would serialize a field of this type.</summary>
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // A List of Lists or an array of Lists passes this check through recursion, so such
            // fields are copied here, whereas Unity does not serialize a collection nested
            // directly inside another and skips them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t == typeof(object)) return false;
            if (t.IsAbstract && !t.IsValueType) return false;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable || (t.Assembly == s_Stubs && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"));
        }

        /// <summary>Copies serialized fields from <paramref name="src"/> to <paramref name="dst"/>; Object references found
        /// in <paramref name="map"/> are replaced by their copies, other references kept.</summary>
        internal static void CopySerialized(object src, object dst, IDictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object value, IDictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (depth > 10) return null;
            if (value is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) r.Add(CopyValue(item, map, depth + 1));
                return r;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_Stubs || SerializedFields(t).Length == 0) return value;
                CopySerialized(value, value, map, depth + 1);
                return value;
            }
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopySerialized(value, copy, map, depth + 1);
            return copy;
        }
    }
}
