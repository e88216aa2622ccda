// Stand-in for TextMesh Pro's TextMeshProUGUI (Unity.TextMeshPro): only what src/ uses.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
