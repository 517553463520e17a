/*
 * Deep-copies an object by serializing it with the formatter from
 * SaveLoad.SetupBinaryFormatterWithSurrogates and reading it back. The whole object graph must be
 * serializable by that formatter.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace fenlarix.rip {
    public static class DataExtensionMethods {
        public static T DeepClone<T>(this T a) {
            using (MemoryStream stream = new MemoryStream()) {
                BinaryFormatter formatter = SaveLoad.SetupBinaryFormatterWithSurrogates();
                formatter.Serialize(stream, a);
                // Rewinds so deserialization reads from the start of what was written.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
