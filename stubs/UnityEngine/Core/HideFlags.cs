// Stand-in for UnityEngine's HideFlags (UnityEngine.CoreModule): only what src/ uses.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontUnloadUnusedAsset = 32,
        HideAndDontSave = 61
    }
}
