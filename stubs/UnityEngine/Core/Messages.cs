// Part of the UnityEngine stand-in (no Unity counterpart): finds and calls message methods
// (Awake, Update, OnTriggerEnter2D, ...) by name through reflection, like Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_Parameterless =
            new ConcurrentDictionary<(Type, string), MethodInfo>();

        // The most derived instance method `name` without parameters, public or private, inherited or not.
        internal static MethodInfo Find(Type type, string name) =>
            s_Parameterless.GetOrAdd((type, name), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(Flags).FirstOrDefault(mi => mi.Name == key.Item2 && mi.GetParameters().Length == 0
                        && !mi.IsGenericMethodDefinition);
                    if (m != null)
                    {
                        return m;
                    }
                }
                return null;
            });

        internal static bool Has(object target, string name) => Find(target.GetType(), name) != null;

        private static readonly ConcurrentDictionary<MethodInfo, Func<object, object>> s_Invokers =
            new ConcurrentDictionary<MethodInfo, Func<object, object>>();

        // Calls a parameterless message; an exception is logged (as Unity does) and the caller goes on.
        // A message returning IEnumerator on a MonoBehaviour (e.g. `IEnumerator Start()`) runs as a coroutine.
        internal static void Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                return;
            }
            object result;
            try
            {
                result = s_Invokers.GetOrAdd(m, Compile)(target);
            }
            catch (Exception e)
            {
                Engine.ReportException(e, target as Object);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb)
            {
                Coroutines.Start(mb, routine);
            }
        }

        // (object o) => (object)((T)o).M()  -- faster than MethodInfo.Invoke for the per-frame messages.
        private static Func<object, object> Compile(MethodInfo m)
        {
            ParameterExpression o = Expression.Parameter(typeof(object), "o");
            Expression call = Expression.Call(Expression.Convert(o, m.DeclaringType), m);
            Expression body = m.ReturnType == typeof(void)
                ? Expression.Block(call, Expression.Constant(null))
                : Expression.Convert(call, typeof(object));
            return Expression.Lambda<Func<object, object>>(body, o).Compile();
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Engine.ReportException(e, target as Object);
                return null;
            }
        }

        // A method `name` taking no parameter or one parameter that accepts `value`.
        internal static MethodInfo FindWithArgument(Type type, string name, object value, out bool takesArgument)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags).Where(mi => mi.Name == name && !mi.IsGenericMethodDefinition))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        takesArgument = true;
                        return m;
                    }
                    if (ps.Length == 0)
                    {
                        takesArgument = false;
                        return m;
                    }
                }
            }
            takesArgument = false;
            return null;
        }

        // GameObject.SendMessage: calls `name` on every component of the object that has it.
        internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            // Components of an inactive object still receive the message here, unlike Unity, which
            // sends no messages to inactive objects.
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!Object.IsAlive(c))
                {
                    continue;
                }
                MethodInfo m = FindWithArgument(c.GetType(), name, value, out bool takesArgument);
                if (m == null)
                {
                    continue;
                }
                received = true;
                Invoke(c, m, takesArgument ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessage {name} has no receiver!");
            }
        }

        internal static void InvokeByName(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                Debug.LogError($"Trying to Invoke method: {target.GetType().Name}.{name} couldn't be called.");
                return;
            }
            Invoke(target, m, null);
        }
    }
}
