// Stand-in for Odin Serializer's OdinSerializeAttribute (Sirenix.Serialization): marks a field or property
// that SerializationUtility writes and reads even when it is not public.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
