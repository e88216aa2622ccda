// Stand-in for Odin Inspector's FoldoutGroupAttribute (Sirenix.OdinInspector): an inspector layout hint, does nothing.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName)
        {
        }
    }
}
