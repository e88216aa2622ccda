// Part of the Odin Serializer stand-in (Sirenix.Serialization): the member rules of SerializationUtility.
// Written: instance fields that are public or carry [SerializeField] / [OdinSerialize] (not readonly, not
// [NonSerialized], not delegates), properties with [OdinSerialize], the asset name of a UnityEngine.Object and the
// public properties of the engine's types.
// Objects are made like Odin does: ScriptableObjects by ScriptableObject.CreateInstance, other classes by their
// parameterless constructor (of any visibility) or, lacking one, uninitialised without running a constructor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Sirenix.Serialization
{
    internal class OdinContractResolver : DefaultContractResolver
    {
        private const BindingFlags Declared =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var chain = new List<Type>();
            for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
            {
                chain.Add(type);
            }

            // Most derived first, so a field hidden by a same-named one in a subclass is dropped.
            var seen = new HashSet<string>();
            var members = new List<MemberInfo>();
            foreach (var type in chain)
            {
                var own = new List<MemberInfo>();
                foreach (var field in type.GetFields(Declared))
                {
                    if (IsSerializedField(field) && seen.Add(field.Name))
                    {
                        own.Add(field);
                    }
                }
                foreach (var property in type.GetProperties(Declared))
                {
                    if (IsSerializedProperty(property) && seen.Add(property.Name))
                    {
                        own.Add(property);
                    }
                }
                members.InsertRange(0, own);
            }
            return members;
        }

        private static bool IsSerializedField(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false)
                || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            return field.IsPublic
                || field.IsDefined(typeof(SerializeField), true)
                || field.IsDefined(typeof(OdinSerializeAttribute), true);
        }

        private static bool IsSerializedProperty(PropertyInfo property)
        {
            if (property.GetIndexParameters().Length > 0 || !property.CanRead || !property.CanWrite)
            {
                return false;
            }
            if (property.IsDefined(typeof(OdinSerializeAttribute), true))
            {
                return true;
            }
            // The asset name, which Unity keeps beside the serialized fields, and the settable public properties of the
            // engine's own types, whose state Unity serializes natively (a collider's size, a clip's length…).
            return property.Name == "name" && property.DeclaringType == typeof(UnityEngine.Object)
                || property.DeclaringType.Assembly == typeof(UnityEngine.Object).Assembly
                && property.DeclaringType.Namespace?.StartsWith("UnityEngine") == true
                && property.GetSetMethod() != null && property.GetGetMethod() != null;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            if (objectType.IsValueType || objectType.IsAbstract || objectType.IsInterface)
            {
                return contract;
            }

            if (typeof(ScriptableObject).IsAssignableFrom(objectType))
            {
                contract.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
            }
            else
            {
                var constructor = objectType.GetConstructor(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                contract.DefaultCreator = constructor != null
                    ? () => constructor.Invoke(null)
                    : () => RuntimeHelpers.GetUninitializedObject(objectType);
            }
            contract.DefaultCreatorNonPublic = false;
            return contract;
        }
    }
}
