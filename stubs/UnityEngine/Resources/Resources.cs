// Stand-in for UnityEngine's Resources (Unity engine): loads prefabs, ScriptableObjects and text from JSON files
// under Resources/ beside the program (format in DESIGN.md, "Resources").
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string), Object> s_Placeholders = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static Resources() { EngineLoop.Resetting += () => { s_Cache.Clear(); s_Placeholders.Clear(); }; }

        /// <summary>Folder the resources are read from.</summary>
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string file = FindFile(path, type);
            if (file == null) return null;
            if (!s_Cache.TryGetValue(file, out Object asset) || asset == null)
            {
                try { asset = Build(file); }
                catch (Exception e) { Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message); return null; }
            }
            return Pick(asset, type);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.AllObjects.Where(o => o && o is T).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            Object[] found = Object.AllObjects.Where(o => o && type.IsInstanceOfType(o)).ToArray();
            Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Length);
            Array.Copy(found, arr, found.Length);
            return (Object[])arr;
        }

        /// <summary>
        /// Unity unloads the asset from memory and rejects GameObjects and components with an
        /// error. Here nothing is unloaded or checked, and s_Cache keeps returning the same object.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static Object Pick(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        // ---- files ----

        /// <summary>The file for a resource path (case-insensitive), preferring the kind the type asks for.</summary>
        static string FindFile(string path, Type type)
        {
            if (path == null) return null;
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            string dir = Root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string sub = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (sub == null) return null;
                dir = sub;
            }
            if (!Directory.Exists(dir)) return null;
            string stem = parts[parts.Length - 1];
            string[] files = Directory.GetFiles(dir);
            string prefab = files.FirstOrDefault(f => Path.GetFileName(f).Equals(stem + ".prefab.json", StringComparison.OrdinalIgnoreCase));
            string asset = files.FirstOrDefault(f => Path.GetFileName(f).Equals(stem + ".asset.json", StringComparison.OrdinalIgnoreCase));
            string other = files.FirstOrDefault(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                && Path.GetFileNameWithoutExtension(f).Equals(stem, StringComparison.OrdinalIgnoreCase));
            if (type == typeof(TextAsset)) return other;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return prefab;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return asset;
            return prefab ?? asset ?? other;
        }

        static Object Build(string file)
        {
            string fileName = Path.GetFileName(file);
            if (fileName.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase))
                return BuildPrefab(JObject.Parse(File.ReadAllText(file)), fileName.Substring(0, fileName.Length - 12), file);
            if (fileName.EndsWith(".asset.json", StringComparison.OrdinalIgnoreCase))
                return BuildAsset(JObject.Parse(File.ReadAllText(file)), fileName.Substring(0, fileName.Length - 11), file);
            Object.AssetLoadDepth++;
            try
            {
                var text = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
                s_Cache[file] = text;
                return text;
            }
            finally { Object.AssetLoadDepth--; }
        }

        // ---- prefabs ----

        static GameObject BuildPrefab(JObject json, string defaultName, string cacheKey)
        {
            Object.AssetLoadDepth++;
            try
            {
                var pending = new List<(Component, JObject)>();
                GameObject root = BuildNode(json, null, pending, defaultName);
                if (cacheKey != null) s_Cache[cacheKey] = root;
                foreach ((Component c, JObject j) in pending) ApplyFields(c, j, root);
                return root;
            }
            finally { Object.AssetLoadDepth--; }
        }

        static GameObject BuildNode(JObject j, Transform parent, List<(Component, JObject)> pending, string defaultName)
        {
            var go = new GameObject((string)j["name"] ?? defaultName ?? "GameObject");
            if (parent != null) go.transform.SetParent(parent, false);
            if (j["tag"] != null) go.tag = (string)j["tag"];
            JToken layer = j["layer"];
            if (layer != null) go.layer = layer.Type == JTokenType.Integer ? (int)layer : Math.Max(0, LayerMask.NameToLayer((string)layer));
            var used = new HashSet<Component>();
            if (j["components"] is JArray comps)
                foreach (JObject c in comps.OfType<JObject>())
                {
                    string typeName = (string)c["type"];
                    Type t = FindType(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogError("Resources: unknown component type '" + typeName + "' in prefab " + go.name);
                        continue;
                    }
                    Component comp = typeof(Transform).IsAssignableFrom(t) ? go.AddComponent(t)
                        : go.GetComponents(t).FirstOrDefault(x => x.GetType() == t && !used.Contains(x)) ?? go.AddComponent(t);
                    if (comp == null) continue;
                    used.Add(comp);
                    pending.Add((comp, c));
                }
            if (j["children"] is JArray children)
                foreach (JObject child in children.OfType<JObject>()) BuildNode(child, go.transform, pending, null);
            if (j["active"] != null && !(bool)j["active"]) go.SetActive(false);
            return go;
        }

        // ---- ScriptableObjects ----

        static ScriptableObject BuildAsset(JObject json, string defaultName, string cacheKey)
        {
            string typeName = (string)json["type"];
            Type t = FindType(typeName);
            if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract)
            {
                Debug.LogError("Resources: unknown ScriptableObject type '" + typeName + "' in " + (cacheKey ?? defaultName));
                return null;
            }
            ScriptableObject so;
            Object.AssetLoadDepth++;
            try
            {
                so = (ScriptableObject)Activator.CreateInstance(t, true);
                so.name = (string)json["name"] ?? defaultName ?? "";
                if (cacheKey != null) s_Cache[cacheKey] = so;
                ApplyFields(so, json, null);
            }
            finally { Object.AssetLoadDepth--; }
            // As in Unity, a loaded ScriptableObject gets Awake and OnEnable once its fields are read.
            Messages.Send(so, "Awake");
            if (so) Messages.Send(so, "OnEnable");
            return so;
        }

        // ---- fields ----

        static void ApplyFields(object target, JObject j, GameObject root)
        {
            foreach (JProperty p in j.Properties())
            {
                if (p.Name == "type" || (p.Name == "name" && target is ScriptableObject && target.GetType().GetField("name", Inst) == null)) continue;
                try { SetMember(target, p.Name, p.Value, root); }
                catch (Exception e) { Debug.LogError("Resources: can't set " + target.GetType().Name + "." + p.Name + ": " + e.Message); }
            }
        }

        static void SetMember(object target, string key, JToken value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, Inst | BindingFlags.DeclaredOnly);
                if (f == null || f.IsStatic) continue;
                f.SetValue(target, Convert(value, f.FieldType, root, f.GetValue(target)));
                return;
            }
            PropertyInfo prop = target.GetType().GetProperty(key, Inst);
            if (prop != null && prop.GetIndexParameters().Length == 0)
            {
                object existing = prop.CanRead ? prop.GetValue(target) : null;
                if (existing is UnityEventBase ev) { AddCalls(ev, value, root); return; }
                if (prop.CanWrite) { prop.SetValue(target, Convert(value, prop.PropertyType, root, existing)); return; }
            }
            Debug.LogWarning("Resources: " + target.GetType().Name + " has no serialized field '" + key + "'");
        }

        /// <summary>A JSON value as a value of the field type (see DESIGN.md for the forms).</summary>
        static object Convert(JToken v, Type t, GameObject root, object existing)
        {
            if (v == null || v.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var ev = (existing as UnityEventBase) ?? (UnityEventBase)Activator.CreateInstance(t, true);
                AddCalls(ev, v, root);
                return ev;
            }
            if (typeof(Object).IsAssignableFrom(t) || (t.IsInterface && v.Type == JTokenType.String)) return ObjectRef(v, t, root);
            if (t == typeof(string)) return v.Type == JTokenType.String ? (string)v : v.ToString(Newtonsoft.Json.Formatting.None);
            if (t.IsEnum)
                return v.Type == JTokenType.String ? Enum.Parse(t, ((string)v).Replace('|', ','), true) : Enum.ToObject(t, (long)v);
            if (t.IsPrimitive || t == typeof(decimal)) return v.ToObject(t);
            if (v is JArray a)
            {
                float F(int i) => i < a.Count ? (float)a[i] : 0f;
                if (t == typeof(Vector2)) return new Vector2(F(0), F(1));
                if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
                if (t == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
                if (t == typeof(Vector2Int)) return new Vector2Int((int)F(0), (int)F(1));
                if (t == typeof(Vector3Int)) return new Vector3Int((int)F(0), (int)F(1), (int)F(2));
                if (t == typeof(Quaternion)) return a.Count == 3 ? Quaternion.Euler(F(0), F(1), F(2)) : new Quaternion(F(0), F(1), F(2), F(3));
                if (t == typeof(Color)) return new Color(F(0), F(1), F(2), a.Count > 3 ? F(3) : 1f);
                if (t == typeof(Color32)) return new Color32((byte)F(0), (byte)F(1), (byte)F(2), a.Count > 3 ? (byte)F(3) : (byte)255);
                if (t == typeof(Rect)) return new Rect(F(0), F(1), F(2), F(3));
                if (t == typeof(LayerMask)) return (LayerMask)LayerMask.GetMask(a.Select(x => (string)x).ToArray());
                if (t == typeof(AnimationCurve))
                    return new AnimationCurve(a.OfType<JArray>().Select(k => k.Count >= 4
                        ? new Keyframe((float)k[0], (float)k[1], (float)k[2], (float)k[3]) : new Keyframe((float)k[0], (float)k[1])).ToArray());
                if (t.IsArray)
                {
                    Type et = t.GetElementType();
                    Array arr = Array.CreateInstance(et, a.Count);
                    for (int i = 0; i < a.Count; i++) arr.SetValue(Convert(a[i], et, root, null), i);
                    return arr;
                }
                if (t.IsGenericType && typeof(IList).IsAssignableFrom(t))
                {
                    Type et = t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (JToken item in a) list.Add(Convert(item, et, root, null));
                    return list;
                }
            }
            if (t == typeof(Color) && v.Type == JTokenType.String) return HexColor((string)v);
            if (t == typeof(LayerMask)) return (LayerMask)(v.Type == JTokenType.String ? LayerMask.GetMask((string)v) : (int)v);
            if (v is JObject o && !t.IsArray && !typeof(IEnumerable).IsAssignableFrom(t))
            {
                object obj = existing != null && !t.IsValueType ? existing : CreateInstance(t);
                ApplyFields(obj, o, root);
                return obj;
            }
            return v.ToObject(t, Newtonsoft.Json.JsonSerializer.Create(JsonUtility.Settings));
        }

        static Color HexColor(string s)
        {
            s = s.TrimStart('#');
            float B(int i) => i + 2 <= s.Length ? System.Convert.ToInt32(s.Substring(i, 2), 16) / 255f : 1f;
            return new Color(B(0), B(2), B(4), s.Length >= 8 ? B(6) : 1f);
        }

        static object CreateInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(Inst, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>An Object reference: "@resource/path", a path in the prefab ("" = root), inline asset JSON,
        /// or for art types (sprites, textures, clips, …) any name, giving a blank placeholder.</summary>
        static object ObjectRef(JToken v, Type t, GameObject root)
        {
            if (v is JObject inline)
                return typeof(ScriptableObject).IsAssignableFrom(t) ? BuildAsset(inline, null, null) : BuildPrefab(inline, null, null) is GameObject g ? Pick(g, t) : null;
            string s = (string)v;
            bool inPrefab = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t.IsInterface || t == typeof(Object);
            if (s.StartsWith("@"))
            {
                Object o = Load(s.Substring(1), t.IsInterface ? typeof(GameObject) : t);
                if (t.IsInterface && o is GameObject ig) return ig.GetComponent(t);
                // When an "@" path to an art type finds no file, the result is a blank placeholder
                // rather than null. Resources.Load in Unity gives null for a missing asset.
                if (o == null && !inPrefab && IsArt(t)) return Placeholder(t, s.Substring(1));
                if (o == null) Debug.LogWarning("Resources: no resource '" + s.Substring(1) + "' of type " + t.Name);
                return o;
            }
            if (inPrefab)
            {
                Transform tr = root == null ? null : s.Length == 0 ? root.transform : root.transform.Find(s);
                if (tr == null)
                {
                    if (t == typeof(Object)) return Load(s);
                    Debug.LogWarning("Resources: no object at path '" + s + "' in prefab " + (root ? root.name : "(none)"));
                    return null;
                }
                if (t == typeof(GameObject) || t == typeof(Object)) return tr.gameObject;
                return tr.gameObject.GetComponent(t);
            }
            if (t == typeof(TextAsset)) { Object.AssetLoadDepth++; try { return new TextAsset(s) { name = s }; } finally { Object.AssetLoadDepth--; } }
            // Any plain name for an art type gives a placeholder from s_Placeholders, one per type
            // and name, whether or not a file exists. In Unity a missing asset is never stood in
            // for.
            if (IsArt(t)) return Placeholder(t, s);
            Object r = Load(s, t);
            if (r == null) Debug.LogWarning("Resources: no resource '" + s + "' of type " + t.Name);
            return r;
        }

        static bool IsArt(Type t) => !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(TextAsset) && t != typeof(GameObject)
            && !typeof(Component).IsAssignableFrom(t);

        /// <summary>A blank object of an art type, one per type and name.</summary>
        static Object Placeholder(Type t, string name)
        {
            if (s_Placeholders.TryGetValue((t, name), out Object cached) && cached) return cached;
            Type ct = t;
            if (ct.IsAbstract)
                ct = t.Assembly.GetTypes().FirstOrDefault(x => !x.IsAbstract && t.IsAssignableFrom(x) && x.GetConstructors(Inst).Length > 0);
            if (ct == null) return null;
            Object.AssetLoadDepth++;
            try
            {
                ConstructorInfo ctor = ct.GetConstructors(Inst).OrderBy(c => c.GetParameters().Length).First();
                object[] args = ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                var o = (Object)ctor.Invoke(args);
                o.name = name.Contains("/") ? name.Substring(name.LastIndexOf('/') + 1) : name;
                s_Placeholders[(t, name)] = o;
                return o;
            }
            finally { Object.AssetLoadDepth--; }
        }

        /// <summary>Persistent calls [ {target, method[, arg][, component]} ] with target a path in the prefab.</summary>
        static void AddCalls(UnityEventBase ev, JToken v, GameObject root)
        {
            if (!(v is JArray calls)) return;
            foreach (JObject call in calls.OfType<JObject>())
            {
                string method = (string)call["method"];
                Object target = ObjectRef(call["target"] ?? "", typeof(GameObject), root) as Object;
                if (target is GameObject go)
                {
                    string compName = (string)call["component"];
                    Component c = compName != null ? go.GetComponent(compName)
                        : go.GetComponents<Component>().FirstOrDefault(x => HasMethod(x.GetType(), method));
                    if (c != null) target = c;
                }
                object arg = null;
                if (call["arg"] != null && target != null)
                {
                    MethodInfo m = FindMethods(target.GetType(), method).FirstOrDefault(x => x.GetParameters().Length == 1);
                    arg = m != null ? Convert(call["arg"], m.GetParameters()[0].ParameterType, root, null) : ((JValue)call["arg"]).Value;
                }
                ev.AddPersistentCall(target, method, arg);
            }
        }

        static IEnumerable<MethodInfo> FindMethods(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Inst | BindingFlags.DeclaredOnly))
                    if (m.Name == name) yield return m;
        }

        static bool HasMethod(Type t, string name) => FindMethods(t, name).Any();

        // ---- types ----

        /// <summary>A type by full or short name from any loaded assembly (the game's first).</summary>
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_Types.TryGetValue(name, out Type found)) return found;
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Game" ? 0 : a.GetName().Name == "Stubs" ? 1 : 2).ToArray();
            foreach (Assembly a in asms) if ((found = a.GetType(name)) != null) break;
            if (found == null)
                foreach (Assembly a in asms)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    found = types.FirstOrDefault(x => x.FullName?.Replace('+', '.') == name) ?? types.FirstOrDefault(x => x.Name == name);
                    if (found != null) break;
                }
            s_Types[name] = found;
            return found;
        }
    }
}
