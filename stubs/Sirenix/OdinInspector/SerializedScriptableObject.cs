// Stand-in for Odin Inspector's SerializedScriptableObject (Sirenix.OdinInspector): only what src/ uses.
// A plain ScriptableObject base; its Odin-serialized fields are read through SerializationUtility.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
