// Stand-in for Odin Serializer's SerializationUtility (Sirenix.Serialization): only what src/ uses.
// Values are written as UTF-8 JSON by Newtonsoft.Json for every DataFormat, with "$type" names on values whose
// runtime type differs from the declared one (interfaces, abstract bases, subclasses). Members follow Odin's rules
// (see OdinContractResolver); ScriptableObjects are made with ScriptableObject.CreateInstance.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Sirenix.Serialization
{
    public static class SerializationUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new OdinContractResolver(),
            SerializationBinder = new OdinTypeBinder(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            var serializer = JsonSerializer.Create(Settings);
            using var text = new StringWriter();
            // Declared type T is given so the root gets a "$type" when the value is of a derived type.
            serializer.Serialize(text, value, typeof(T));
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            var serializer = JsonSerializer.Create(Settings);
            using var reader = new JsonTextReader(new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true));
            return serializer.Deserialize<T>(reader);
        }
    }
}
