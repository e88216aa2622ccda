// Stand-in for UnityEngine.EventSystems' PointerEventData (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.EventSystems
{
    // src/ only receives it in pointer handlers and reads nothing from it.
    public class PointerEventData
    {
    }
}
