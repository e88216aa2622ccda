// Part of the UnityEngine stand-in (no Unity counterpart): Object.Instantiate.
// A GameObject is copied with its children and components. Fields of the copied components are copied:
// for the game's types the fields Unity (or Odin) serializes, for the stand-ins' own types every field.
// References to objects inside the original are re-pointed to their copies (also inside lists, arrays,
// dictionaries and nested plain objects); other Unity objects stay shared; plain objects of the game (and
// [Serializable] ones of the stand-ins) are copied deeply, other plain objects stay shared.
// The copy's Awake/OnEnable run after the whole copy exists (and only if the original was active).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Fields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<Type, bool> s_PlainStruct = new ConcurrentDictionary<Type, bool>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return CloneGameObject(go, parent, worldPositionStays, position, rotation, out _);
                case Component c:
                    CloneGameObject(c.gameObject, parent, worldPositionStays, position, rotation, out Dictionary<object, object> map);
                    return (Object)map[c];
                default:
                    return CloneAsset(original);
            }
        }

        private static GameObject CloneGameObject(GameObject original, Transform parent, bool worldPositionStays,
            Vector3? position, Quaternion? rotation, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            SceneData scene = parent != null ? parent.gameObject.m_Scene : Engine.TargetScene;
            Engine.BeginDefer();
            try
            {
                GameObject root = CopyTree(original, scene, map);
                root.name = original.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyComponentFields(from, (Component)pair.Value, map);
                    }
                    else if (pair.Key is Transform t)
                    {
                        CopyTransformFields(t, (Transform)pair.Value, map);
                    }
                }
                Transform rt = root.m_Transform;
                Transform ot = original.m_Transform;
                if (position.HasValue)
                {
                    rt.SetParent(parent, false);
                    rt.position = position.Value;
                    rt.rotation = rotation ?? Quaternion.identity;
                }
                else if (parent != null && !worldPositionStays)
                {
                    rt.SetParent(parent, false);
                }
                else
                {
                    rt.m_LocalPosition = ot.position;
                    rt.m_LocalRotation = ot.rotation;
                    rt.SetParent(parent, true);
                }
                Engine.RefreshHierarchy(root);
                return root;
            }
            finally
            {
                Engine.EndDefer(false);
            }
        }

        private static GameObject CopyTree(GameObject original, SceneData scene, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name, scene);
            if (original.m_Transform.GetType() != typeof(Transform))
            {
                Engine.AddComponent(copy, original.m_Transform.GetType());
            }
            copy.m_ActiveSelf = original.m_ActiveSelf;
            copy.layer = original.layer;
            copy.tag = original.tag;
            copy.hideFlags = original.hideFlags;
            copy.m_Transform.CopyLocal(original.m_Transform);
            map[original] = copy;
            map[original.m_Transform] = copy.m_Transform;
            foreach (Component c in original.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)cc).m_Enabled = b.m_Enabled;
                }
                Engine.Attach(copy, cc);
                map[c] = cc;
            }
            foreach (Transform child in original.m_Transform.m_Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, scene, map);
                childCopy.m_Transform.m_Parent = copy.m_Transform;
                copy.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        private static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(ScriptableObject);

        private static bool IsStubType(Type t) => t.Assembly == typeof(Object).Assembly;

        private static void CopyComponentFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (IsStubType(t) ? !f.IsDefined(typeof(NonSerializedAttribute), false) : IsSerialized(f))
                    {
                        f.SetValue(to, CloneValue(f.GetValue(from), map));
                    }
                }
            }
        }

        // RectTransform and other Transform kinds: their own fields (the parent/children links are already built).
        private static void CopyTransformFields(Transform from, Transform to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        // Unity's rule (plus Odin's [OdinSerialize]): public or [SerializeField], not [NonSerialized], not readonly, no delegates.
        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false)
                || f.GetCustomAttributes(false).Any(a => a.GetType().Name is "OdinSerializeAttribute" or "SerializeReference");
        }

        private static bool IsSerializableClass(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsDefined(typeof(SerializableAttribute), false))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsFrameworkType(Type t)
        {
            string n = t.Assembly.GetName().Name ?? "";
            return n.StartsWith("System", StringComparison.Ordinal) || n.StartsWith("Microsoft", StringComparison.Ordinal)
                || n == "mscorlib" || n == "netstandard" || n.StartsWith("Newtonsoft", StringComparison.Ordinal);
        }

        // A struct with no reference inside can be copied as is.
        private static bool IsPlainStruct(Type t) =>
            s_PlainStruct.GetOrAdd(t, type => type.IsPrimitive || type.IsEnum
                || type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .All(f => f.FieldType.IsValueType && (f.FieldType == type || IsPlainStruct(f.FieldType))));

        internal static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            Type type = value.GetType();
            switch (value)
            {
                case Object _:
                case string _:
                case Type _:
                case MemberInfo _:
                    return value;
                case Delegate d:
                    return Repoint(d, map);
                // Unity does not serialize multidimensional arrays, so its copy keeps the field's
                // initializer value. Here, the array is shallow-cloned and its elements stay
                // shared.
                case Array array when array.Rank > 1:
                    return array.Clone();
                case Array array:
                {
                    Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                    map[value] = copy;
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    }
                    return copy;
                }
            }
            if (type.IsValueType)
            {
                return IsPlainStruct(type) ? value : CopyAllFields(value, RuntimeHelpers.GetUninitializedObject(type), map);
            }
            if (IsFrameworkType(type))
            {
                return CloneCollection(value, type, map);
            }
            if (IsStubType(type) && !IsSerializableClass(type))
            {
                return value;
            }
            // Unity copies a plain class only when it is marked [Serializable], but this copies
            // any class of the game deeply. Because of the map, fields that pointed to one object,
            // or formed a cycle, still share it or cycle in the copy; Unity's inline serialization
            // does not keep that.
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            map[value] = obj;
            return CopyAllFields(value, obj, map);
        }

        private static object CopyAllFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
            return to;
        }

        // List<>, Dictionary<,>, HashSet<> and the like get new instances with copied elements; other framework
        // objects are shared.
        private static object CloneCollection(object value, Type type, Dictionary<object, object> map)
        {
            if (!type.IsGenericType || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return value;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            // Unity by itself serializes neither dictionaries nor sets. Here, they are copied for
            // any field that IsSerialized accepts, such as a plain public one.
            if (value is IDictionary dict)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry e in dict)
                {
                    copy[CloneValue(e.Key, map)] = CloneValue(e.Value, map);
                }
                return copy;
            }
            MethodInfo add = type.GetMethod("Add", BindingFlags.Instance | BindingFlags.Public, null, type.GetGenericArguments(), null);
            if (value is IEnumerable items && add != null && type.GetGenericArguments().Length == 1)
            {
                object copy = Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in items)
                {
                    add.Invoke(copy, new[] { CloneValue(item, map) });
                }
                return copy;
            }
            // Anything left here, such as a Queue<> or Stack<>, ends up as the same instance in
            // the original and the copy. Unity does not serialize these, so it leaves the copy its
            // own initializer value.
            return value;
        }

        private static Delegate Repoint(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate part = single;
                if (single.Target != null && map.TryGetValue(single.Target, out object target))
                {
                    part = Delegate.CreateDelegate(single.GetType(), target, single.Method);
                }
                result = Delegate.Combine(result, part);
            }
            return result;
        }

        // ScriptableObjects and other assets: a new instance with the fields copied (lists and arrays as new ones).
        private static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            Object copy = (Object)Activator.CreateInstance(type, true);
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                // Unity copies only serialized fields, but here every instance field is copied,
                // and a plain object held directly in a field stays shared rather than copied.
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    object v = f.GetValue(original);
                    if (v is Array a)
                    {
                        v = a.Clone();
                    }
                    else if (v is IList || v is IDictionary)
                    {
                        v = CloneCollection(v, v.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                    }
                    f.SetValue(copy, v);
                }
            }
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            if (copy is ScriptableObject)
            {
                Messages.Call(copy, "Awake");
                Messages.Call(copy, "OnEnable");
            }
            return copy;
        }
    }
}
