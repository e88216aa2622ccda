// Stand-in for Zenject's DiContainer: a small working container with only the API src/ and the host use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// Failed binds and resolves throw InvalidOperationException or ArgumentException here, where
    /// Zenject throws ZenjectException.
    /// </summary>
    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.DeclaredOnly;

        private readonly List<Binding> bindings = new List<Binding>();
        private readonly Dictionary<(Type, BindingSource, object), object> singletons =
            new Dictionary<(Type, BindingSource, object), object>();
        // Objects waiting for injection (FromInstance values, context objects); injected when the context
        // starts, or earlier when something resolves them.
        private readonly List<object> pendingOrder = new List<object>();
        private readonly HashSet<object> pending = new HashSet<object>(ReferenceEqualityComparer.Instance);

        internal DiContainer Parent { get; }

        public DiContainer()
        {
        }

        // A subcontainer: resolves from its parent what it has no binding for, and gets its own copy of
        // every parent binding marked CopyIntoDirectSubContainers.
        internal DiContainer(DiContainer parent)
        {
            Parent = parent;
            foreach (Binding binding in parent.bindings.Where(b => b.CopyIntoDirectSubContainers))
                bindings.Add(binding.CopyTo(this));
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(AddBinding(typeof(TContract), typeof(TContract)));
        }

        public FromBinderNonGeneric BindInterfacesTo<T>()
        {
            return new FromBinderNonGeneric(AddBinding(typeof(T), typeof(T).GetInterfaces()));
        }

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>()
        {
            return BindInterfacesAndSelfTo(typeof(T));
        }

        public FromBinderNonGeneric BindInterfacesAndSelfTo(Type type)
        {
            return new FromBinderNonGeneric(AddBinding(type, type.GetInterfaces().Append(type).ToArray()));
        }

        // Binds TFactory (one per container); its Create(a, b) makes a new TContract with a and b as arguments.
        public void BindFactory<TParam1, TParam2, TContract, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TContract>
        {
            // Zenject's BindFactory returns a binder for WithId, From and scope choices. This one
            // returns nothing, so every factory is bound the same way: cached, with a plain new of
            // TFactory.
            Binding binding = AddBinding(typeof(TFactory), typeof(TFactory));
            binding.Source = BindingSource.Factory;
            binding.Scope = BindingScope.Cached;
        }

        public TContract Resolve<TContract>()
        {
            if (TryResolveSingle(typeof(TContract), null, InjectSources.Any, out object value))
                return (TContract)value;
            throw new InvalidOperationException($"Zenject: no binding for {typeof(TContract).Name}.");
        }

        public TContract TryResolve<TContract>()
            where TContract : class
        {
            return TryResolveSingle(typeof(TContract), null, InjectSources.Any, out object value)
                ? (TContract)value
                : null;
        }

        public bool HasBinding<TContract>()
        {
            for (DiContainer c = this; c != null; c = c.Parent)
            {
                if (c.bindings.Any(b => b.Matches(typeof(TContract), null)))
                    return true;
            }
            return false;
        }

        // Fills the [Inject] fields, properties and methods of an existing object.
        public void Inject(object injectable)
        {
            pending.Remove(injectable);
            InjectMembers(injectable, null);
        }

        // Instantiates the prefab (a GameObject or a component of one) inactive, injects every MonoBehaviour
        // of the copy, then activates it, so Awake runs after injection.
        public GameObject InstantiatePrefab(Object prefab, Transform parent)
        {
            return InstantiatePrefab(prefab, go => Object.Instantiate(go, parent));
        }

        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            return InstantiatePrefab(prefab, go => Object.Instantiate(go, position, rotation, parent));
        }

        private GameObject InstantiatePrefab(Object prefab, Func<GameObject, GameObject> instantiate)
        {
            GameObject original = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (original == null)
                throw new ArgumentException($"Zenject: InstantiatePrefab needs a GameObject or a Component, got {prefab}.");

            bool wasActive = original.activeSelf;
            original.SetActive(false);
            GameObject copy;
            try
            {
                copy = instantiate(original);
            }
            finally
            {
                original.SetActive(wasActive);
            }

            InjectGameObject(copy);
            copy.SetActive(wasActive);
            return copy;
        }

        internal void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
        }

        internal DiContainer CreateSubContainer()
        {
            return new DiContainer(this);
        }

        internal void QueueForInject(object instance)
        {
            if (pending.Add(instance))
                pendingOrder.Add(instance);
        }

        internal void LazyInject(object instance)
        {
            if (pending.Remove(instance))
                InjectMembers(instance, null);
        }

        // The context start: inject the waiting objects, then resolve the NonLazy bindings.
        internal void ResolveRoots()
        {
            for (int i = 0; i < pendingOrder.Count; i++)
                LazyInject(pendingOrder[i]);
            pendingOrder.Clear();

            foreach (Binding binding in bindings.Where(b => b.NonLazy).ToList())
                binding.GetInstance();
        }

        // The instances of every binding of this container (not the parents) with the contract T, in binding order.
        internal List<T> ResolveLocal<T>()
        {
            return ResolveAll(typeof(T), null, InjectSources.Local).Distinct(ReferenceEqualityComparer.Instance).Cast<T>().ToList();
        }

        internal object GetSingleton(Binding binding)
        {
            var key = (binding.ConcreteType, binding.Source, binding.Instance);
            if (!singletons.TryGetValue(key, out object instance))
                instance = binding.Create(o => singletons[key] = o);
            return instance;
        }

        internal void CheckAssignable(Binding binding, Type concrete)
        {
            foreach (Type contract in binding.Contracts)
            {
                if (!contract.IsAssignableFrom(concrete))
                    throw new InvalidOperationException($"Zenject: {concrete.Name} cannot be bound to {contract.Name}.");
            }
        }

        // Creates a plain object: constructor injection (extra arguments matched by type first), then
        // [Inject] members. onConstructed sees the object before its members are injected.
        internal object Instantiate(Type type, ExtraArg[] extraArgs, Action<object> onConstructed)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException($"Zenject: cannot instantiate the abstract type {type.Name}; bind it to a concrete type or an instance.");
            if (typeof(Object).IsAssignableFrom(type))
                throw new InvalidOperationException($"Zenject: cannot create the Unity object {type.Name} with new; bind it FromInstance.");

            ConstructorInfo constructor = FindConstructor(type);
            object instance;
            if (constructor == null)
            {
                instance = Activator.CreateInstance(type);
            }
            else
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                var args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    args[i] = ResolveParameter(parameters[i], extraArgs, type);
                instance = Invoke(() => constructor.Invoke(args));
            }

            onConstructed?.Invoke(instance);
            InjectMembers(instance, extraArgs);
            return instance;
        }

        private Binding AddBinding(Type concrete, params Type[] contracts)
        {
            var binding = new Binding { Container = this, ConcreteType = concrete };
            binding.Contracts.AddRange(contracts);
            bindings.Add(binding);
            return binding;
        }

        // An [Inject] constructor if there is one, else the public constructor with the fewest parameters.
        private static ConstructorInfo FindConstructor(Type type)
        {
            ConstructorInfo[] all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true));
            if (marked != null)
                return marked;
            ConstructorInfo[] candidates = all.Where(c => c.IsPublic).ToArray();
            if (candidates.Length == 0)
                candidates = all;
            return candidates.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
        }

        private void InjectMembers(object instance, ExtraArg[] extraArgs)
        {
            var chain = new List<Type>();
            for (Type t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);

            // Fields and properties first (base class first), then methods.
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(Members))
                {
                    InjectAttribute attribute = field.GetCustomAttribute<InjectAttribute>(true);
                    if (attribute != null)
                        field.SetValue(instance, ResolveMember(field.FieldType, attribute, null, extraArgs, t, field.Name));
                }

                foreach (PropertyInfo property in t.GetProperties(Members))
                {
                    InjectAttribute attribute = property.GetCustomAttribute<InjectAttribute>(true);
                    if (attribute == null)
                        continue;
                    object value = ResolveMember(property.PropertyType, attribute, null, extraArgs, t, property.Name);
                    if (property.SetMethod != null)
                        property.SetValue(instance, value);
                    else
                        t.GetField($"<{property.Name}>k__BackingField", Members)?.SetValue(instance, value);
                }
            }

            // A virtual [Inject] method overridden lower down is called once.
            var called = new HashSet<MethodInfo>();
            foreach (Type t in chain)
            {
                foreach (MethodInfo method in t.GetMethods(Members))
                {
                    if (!method.IsDefined(typeof(InjectAttribute), true) || !called.Add(method.GetBaseDefinition()))
                        continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    var args = new object[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                        args[i] = ResolveParameter(parameters[i], extraArgs, t);
                    Invoke(() => method.Invoke(instance, args));
                }
            }
        }

        private object ResolveParameter(ParameterInfo parameter, ExtraArg[] extraArgs, Type owner)
        {
            return ResolveMember(parameter.ParameterType, parameter.GetCustomAttribute<InjectAttribute>(true),
                parameter.HasDefaultValue ? parameter : null, extraArgs, owner, parameter.Name);
        }

        // withDefault: a parameter with a default value, used when nothing is bound.
        private object ResolveMember(Type type, InjectAttribute attribute, ParameterInfo withDefault,
            ExtraArg[] extraArgs, Type owner, string member)
        {
            object id = attribute?.Id;
            InjectSources source = attribute?.Source ?? InjectSources.Any;

            if (id == null && extraArgs != null)
            {
                foreach (ExtraArg arg in extraArgs)
                {
                    if (!arg.Used && type.IsAssignableFrom(arg.Type))
                    {
                        arg.Used = true;
                        return arg.Value;
                    }
                }
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in ResolveAll(type.GetGenericArguments()[0], id, source))
                    list.Add(item);
                return list;
            }

            if (TryResolveSingle(type, id, source, out object value))
                return value;
            if (withDefault != null)
                return withDefault.DefaultValue;
            if (attribute != null && attribute.Optional)
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            string idText = id == null ? "" : $" with id '{id}'";
            throw new InvalidOperationException(
                $"Zenject: unable to resolve {type.Name}{idText} for {owner.Name}.{member}.");
        }

        private bool TryResolveSingle(Type type, object id, InjectSources source, out object value)
        {
            if (type == typeof(DiContainer) && id == null)
            {
                value = this;
                return true;
            }

            // Only Local changes the search here. Any other source starts at this container and
            // walks up through the parents, whereas Zenject's Parent and AnyParent sources leave
            // this container out.
            for (DiContainer c = this; c != null; c = source == InjectSources.Local ? null : c.Parent)
            {
                List<Binding> matches = c.bindings.Where(b => b.Matches(type, id)).ToList();
                if (matches.Count > 1)
                    throw new InvalidOperationException($"Zenject: found {matches.Count} bindings for {type.Name} where one was expected.");
                if (matches.Count == 1)
                {
                    value = matches[0].GetInstance();
                    return true;
                }
            }

            value = null;
            return false;
        }

        private List<object> ResolveAll(Type type, object id, InjectSources source)
        {
            var result = new List<object>();
            for (DiContainer c = this; c != null; c = source == InjectSources.Local ? null : c.Parent)
            {
                foreach (Binding binding in c.bindings.Where(b => b.Matches(type, id)).ToList())
                    result.Add(binding.GetInstance());
            }
            return result;
        }

        // Reflection wraps exceptions thrown by the called code; rethrow the original.
        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    // An argument given to a factory's Create, matched to a constructor parameter or [Inject] member by type.
    internal sealed class ExtraArg
    {
        public readonly Type Type;
        public readonly object Value;
        public bool Used;

        public ExtraArg(Type type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}
