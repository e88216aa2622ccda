// Stand-in for UnityEngine.UI's MaskableGraphic (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
