// Stand-in for UnityEngine.UI's AspectRatioFitter (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}
