// Stand-in for UnityEngine's Material and Shader (Unity engine): property values are stored; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A placeholder shader with a name; globals are kept in a table.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        static Shader() { EngineLoop.Resetting += () => { found.Clear(); globals.Clear(); }; }

        /// <summary>The shader of that name (one placeholder per name).</summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out var s) || !s) found[name] = s = new Shader { name = name };
            return s;
        }

        /// <summary>A stable id per property name (kept across resets).</summary>
        public static int PropertyToID(string name)
        {
            lock (ids) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; }
        }

        static T Global<T>(string name) => globals.TryGetValue(PropertyToID(name), out var v) && v is T t ? t : default(T);
        public static void SetGlobalTexture(string name, Texture value) => globals[PropertyToID(name)] = value;
        public static Texture GetGlobalTexture(string name) => Global<Texture>(name);
        public static void SetGlobalVector(string name, Vector4 value) => globals[PropertyToID(name)] = value;
        public static Vector4 GetGlobalVector(string name) => Global<Vector4>(name);
    }

    /// <summary>A material: its shader and the property values set on it (by name or PropertyToID id).
    /// A write makes a new table, so copies made by Instantiate never share values.</summary>
    public class Material : Object
    {
        Dictionary<int, object> props = new Dictionary<int, object>();
        void Put(int id, object value) => props = new Dictionary<int, object>(props) { [id] = value };
        public Shader shader;

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<int, object>(source.props); }

        T Get<T>(string name) => props.TryGetValue(Shader.PropertyToID(name), out var v) && v is T t ? t : default(T);
        public bool HasProperty(string name) => props.ContainsKey(Shader.PropertyToID(name));
        public void SetColor(string name, Color value) => Put(Shader.PropertyToID(name), value);
        public Color GetColor(string name) => Get<Color>(name);
        public void SetFloat(string name, float value) => Put(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Put(nameID, value);
        public float GetFloat(string name) => Get<float>(name);
        public void SetTexture(string name, Texture value) => Put(Shader.PropertyToID(name), value);
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetVector(string name, Vector4 value) => Put(Shader.PropertyToID(name), value);
        public Vector4 GetVector(string name) => Get<Vector4>(name);

        /// <summary>The "_Color" property.</summary>
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        /// <summary>The scale part of "_MainTex_ST" (1,1 by default).</summary>
        public Vector2 mainTextureScale
        {
            get { var st = ST; return new Vector2(st.x, st.y); }
            set { var st = ST; SetVector("_MainTex_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        }
        Vector4 ST => HasProperty("_MainTex_ST") ? GetVector("_MainTex_ST") : new Vector4(1, 1, 0, 0);
    }
}
