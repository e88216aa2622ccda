// Stand-in for Odin Inspector's BoxGroupAttribute (Sirenix.OdinInspector): an inspector layout hint, does nothing.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group)
        {
        }
    }
}
