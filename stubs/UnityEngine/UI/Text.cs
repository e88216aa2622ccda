// Stand-in for UnityEngine.UI's Text (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
    }
}
