// Stand-in for the ink runtime (Ink.Runtime): the base Object (tests as bool), Choice and SimpleJson.
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    /// <summary>Base of the runtime's objects: <c>if (story)</c> is a null test; == compares references.</summary>
    public class Object
    {
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();
    }

    /// <summary>One option of the current choice set.</summary>
    public class Choice : Object
    {
        public string text { get; set; }
        public int index { get; set; }
        internal int target, id;
        internal bool once;
        internal Choice Copy() => (Choice)MemberwiseClone();
    }

    /// <summary>JSON text to and from dictionaries; numbers come back as int or float, as ink stores them.</summary>
    public static class SimpleJson
    {
        public static string DictionaryToText(Dictionary<string, object> rootObject) => JsonConvert.SerializeObject(rootObject);

        public static Dictionary<string, object> TextToDictionary(string text)
            => string.IsNullOrWhiteSpace(text) ? new Dictionary<string, object>() : (Dictionary<string, object>)FromToken(JToken.Parse(text));

        internal static object FromToken(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in (JObject)t) d[p.Key] = FromToken(p.Value);
                    return d;
                case JTokenType.Array:
                    var l = new List<object>();
                    foreach (var x in (JArray)t) l.Add(FromToken(x));
                    return l;
                case JTokenType.Integer: return (int)(long)t;
                case JTokenType.Float: return (float)(double)t;
                case JTokenType.Boolean: return (bool)t;
                case JTokenType.Null: return null;
                default: return ((JValue)t).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
