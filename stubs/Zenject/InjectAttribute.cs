// Stand-in for Zenject's InjectAttribute and InjectSources: only what src/ uses.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field
        | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
        public InjectSources Source { get; set; }
    }

    // Any: this container, then its parents. Local: this container only.
    public enum InjectSources
    {
        Any,
        Local,
    }
}
