// Part of the Odin Serializer stand-in (Sirenix.Serialization): resolves "$type" names. Writes
// "Namespace.Type, Assembly"; reads that form, and also a bare "Namespace.Type" searched in every loaded assembly
// (handy in hand-written data files), where engine types may also go without their namespace.
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json.Serialization;

namespace Sirenix.Serialization
{
    internal class OdinTypeBinder : DefaultSerializationBinder
    {
        // Engine types may be named without their namespace in data files.
        private static readonly string[] Prefixes =
            { "", "UnityEngine.", "UnityEngine.UI.", "UnityEngine.Tilemaps.", "UnityEngine.Audio.", "TMPro." };

        private static readonly ConcurrentDictionary<string, Type> BareNames = new ConcurrentDictionary<string, Type>();

        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName))
            {
                return base.BindToType(assemblyName, typeName);
            }
            return BareNames.GetOrAdd(typeName, name =>
            {
                foreach (var prefix in Prefixes)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        var type = assembly.GetType(prefix + name, false);
                        if (type != null)
                        {
                            return type;
                        }
                    }
                }
                throw new Newtonsoft.Json.JsonSerializationException("Type not found: " + name);
            });
        }
    }
}
