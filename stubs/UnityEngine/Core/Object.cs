// Stand-in for UnityEngine.Object (Unity engine): fake null, names, ids, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int s_NextId;
        /// <summary>Every object not yet destroyed (assets included), in creation order.</summary>
        internal static readonly SortedDictionary<int, Object> s_Live = new SortedDictionary<int, Object>();
        /// <summary>While above 0, new objects are assets: no messages, no scene, not found by FindObjectOfType.</summary>
        internal static int AssetLoadDepth;

        int m_InstanceID;
        string m_Name;
        internal bool m_Destroyed, m_PendingDestroy, m_IsAsset;

        public Object()
        {
            // Ids here count up from 1 across every object, assets included. Unity gives objects
            // made at run time negative ids, so code that tests the sign of GetInstanceID sees
            // something different here.
            m_InstanceID = ++s_NextId;
            m_IsAsset = AssetLoadDepth > 0;
            s_Live[m_InstanceID] = this;
        }

        public virtual string name { get => m_Name ?? ""; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceID;
        internal bool IsAlive => !m_Destroyed;
        internal bool IsAsset => m_IsAsset;
        /// <summary>All objects not destroyed, assets included (for Resources.FindObjectsOfTypeAll).</summary>
        internal static IEnumerable<Object> AllObjects => s_Live.Values.ToArray();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>Marks this object destroyed (no messages) and forgets it.</summary>
        internal void MarkDestroyed()
        {
            if (m_Destroyed) return;
            m_Destroyed = true;
            s_Live.Remove(m_InstanceID);
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);

        /// <summary>Shallow member copy used to instantiate plain objects (materials, meshes, …).</summary>
        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextId;
            copy.m_IsAsset = false; copy.m_PendingDestroy = false;
            s_Live[copy.m_InstanceID] = copy;
            return copy;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.m_PendingDestroy) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
            if (obj.m_IsAsset) { AssetError(); return; }
            if (t <= 0f) obj.m_PendingDestroy = true;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
            if (obj.m_IsAsset && !allowDestroyingAssets) { AssetError(); return; }
            obj.DestroyNow();
        }
        static void AssetError() => Debug.LogError("Destroying assets is not permitted to avoid data loss.\nIf you really want to remove an asset use DestroyImmediate (theObject, true);");
        public static void DestroyObject(Object obj) => Destroy(obj);

        /// <summary>Destroys at once, with OnDisable/OnDestroy as Unity sends them.</summary>
        internal virtual void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is ScriptableObject so) so.SendLifecycle(true);
            MarkDestroyed();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : target is Component c ? c.gameObject : null;
            if (IsNull(go) || go.m_IsAsset) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.SetSceneHandle(SceneHooks.DontDestroyOnLoadHandle);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Found(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Found(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Found(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            List<Object> list = Found(type, includeInactive).ToList();
            Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
            for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
            return (Object[])arr;
        }

        /// <summary>
        /// Walks s_Live in key order, which is creation order. FindObjectOfType therefore always
        /// returns the oldest match. Unity promises no particular order.
        /// </summary>
        static IEnumerable<Object> Found(Type type, bool includeInactive)
        {
            foreach (Object o in s_Live.Values)
            {
                if (o.m_Destroyed || o.m_IsAsset || !type.IsInstanceOfType(o)) continue;
                if (!includeInactive)
                {
                    if (o is GameObject g && !g.activeInHierarchy) continue;
                    if (o is Component c && (IsNull(c.gameObject) || !c.gameObject.activeInHierarchy)) continue;
                }
                yield return o;
            }
        }
    }
}
