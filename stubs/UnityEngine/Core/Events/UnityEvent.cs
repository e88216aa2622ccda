// Stand-in for UnityEngine.Events' UnityEvent family (UnityEngine.CoreModule): only what src/ uses.
// The persistent calls (the listeners wired in the inspector: a target object and a method name, kept in the data) run
// first, then the runtime listeners in the order added; an exception goes to the caller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Delegates of the concrete event type (UnityAction or UnityAction<T0>).
        internal List<Delegate> m_Listeners = new List<Delegate>();

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void RemoveAllListeners() => m_Listeners.Clear();

        protected void AddDelegate(Delegate d)
        {
            if (d != null)
            {
                m_Listeners.Add(d);
            }
        }

        protected void RemoveDelegate(Delegate d) => m_Listeners.RemoveAll(l => l.Equals(d));

        protected void InvokeAll(Action<Delegate> call, params object[] args)
        {
            foreach (PersistentCall persistent in m_PersistentCalls)
            {
                persistent.Invoke(args);
            }
            foreach (Delegate d in m_Listeners.ToArray())
            {
                call(d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);

        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0), arg0);
    }

    [Serializable]
    public class PersistentCall
    {
        public Object Target;
        public string Method;

        // The target's method of that name, taking no argument or the event's own.
        internal void Invoke(object[] args)
        {
            if (!Object.IsAlive(Target))
            {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo method = Target.GetType().GetMethods(flags)
                .Where(m => m.Name == Method)
                .OrderByDescending(m => m.GetParameters().Length)
                .FirstOrDefault(m => m.GetParameters().Length == 0 || m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new MissingMethodException(Target.GetType().Name, Method);
            }
            method.Invoke(Target, method.GetParameters().Length == 0 ? null : args);
        }
    }
}
