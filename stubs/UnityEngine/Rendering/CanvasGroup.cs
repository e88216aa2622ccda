// Stand-in for UnityEngine's CanvasGroup (UnityEngine.UIModule): only what src/ uses.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
