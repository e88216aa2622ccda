// Stand-in for TextMesh Pro's TMP_Text (Unity.TextMeshPro): only what src/ uses.
using UnityEngine.UI;

namespace TMPro
{
    // Nothing is drawn; the text keeps what is set.
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;
    }
}
