// Stand-in for UnityEngine's Texture2D (UnityEngine.CoreModule): only what src/ uses.
namespace UnityEngine
{
    // An asset that src/ only holds in a serialized field.
    public class Texture2D : Object
    {
    }
}
