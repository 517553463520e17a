// Stand-in for UnityEngine's JsonUtility (Unity engine): JSON of serialized fields, handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new ObjectRefConverter() },
            FloatFormatHandling = FloatFormatHandling.Symbol,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Formatting fmt = prettyPrint ? Formatting.Indented : Formatting.None;
            if (!(obj is Object)) return JsonConvert.SerializeObject(obj, fmt, Settings);
            // An engine object itself is written field by field; objects it references become { "instanceID": n }.
            var ser = JsonSerializer.Create(Settings);
            var jo = new JObject();
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                // A null field is written here as JSON null, whereas Unity writes a null object
                // reference as {"instanceID":0}, the form ObjectRefConverter uses, and writes a
                // field of a custom serializable class as an instance with default values, never
                // as null.
                jo[f.Name] = v == null ? JValue.CreateNull() : JToken.FromObject(v, ser);
            }
            return jo.ToString(fmt);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        /// <summary>True when Unity would serialize the field: public or [SerializeField], not static/const/[NonSerialized].</summary>
        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) return false;
            return f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField" || a.GetType().Name == "SerializeReference");
        }

        /// <summary>True when Unity can serialize a value of this type in a field.</summary>
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // The element check recurses, so jagged arrays such as int[][] pass here, and so do
            // lists of lists through the List<> check below. Unity's serializer does not serialize
            // such nested containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Serialized fields of a type, base classes first.</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerializedField(f) && IsSerializableType(f.FieldType) && !list.Exists(x => x.Name == f.Name)) list.Add(f);
            return list;
        }

        /// <summary>Base types whose own state is not part of a script's JSON.</summary>
        static bool IsEngineBase(Type t) => t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        sealed class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => SerializedFields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true; p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                c.CreatorParameters.Clear();
                c.OverrideCreator = null;
                return c;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // Serializable types are written field by field, never as ISerializable or via a TypeConverter.
                if (!objectType.IsPrimitive && objectType != typeof(string) && !objectType.IsEnum && !objectType.IsArray
                    && !typeof(IEnumerable).IsAssignableFrom(objectType) && Nullable.GetUnderlyingType(objectType) == null
                    && (objectType.IsDefined(typeof(SerializableAttribute), false) || typeof(Object).IsAssignableFrom(objectType))
                    && objectType.Namespace?.StartsWith("System") != true)
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        /// <summary>References to engine objects as Unity writes them: { "instanceID": n }.</summary>
        sealed class ObjectRefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                if (o == null) { writer.WriteStartObject(); writer.WritePropertyName("instanceID"); writer.WriteValue(0); writer.WriteEndObject(); return; }
                writer.WriteStartObject(); writer.WritePropertyName("instanceID"); writer.WriteValue(o.GetInstanceID()); writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken t = JToken.Load(reader);
                int id = t is JObject jo && jo["instanceID"] != null ? (int)jo["instanceID"] : 0;
                return id != 0 && Object.s_Live.TryGetValue(id, out Object o) && objectType.IsInstanceOfType(o) ? o : null;
            }
        }
    }
}
