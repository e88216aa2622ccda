using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class WindowLayoutRecalculator : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup CanvasGroup;

    [SerializeField]
    private VerticalLayoutGroup LayoutGroup;
    
    [SerializeField]
    private GameObject ControlObject;

    void Awake()
    {
        Recalculate();
    }

    /// <summary>
    /// Hides the window and re-runs the layout once a frame until ControlObject stops moving, then shows
    /// it, so the first unsettled layout is never visible.
    /// </summary>
    private async void Recalculate()
    {
        CanvasGroup.alpha = 0;

        var controlPosition = ControlObject.transform.position;
        do
        {
            controlPosition = ControlObject.transform.position;
            await Task.Yield();

            LayoutGroup.CalculateLayoutInputHorizontal();
            LayoutGroup.CalculateLayoutInputVertical();
            LayoutGroup.SetLayoutHorizontal();
            LayoutGroup.SetLayoutVertical();
        } while (controlPosition != ControlObject.transform.position);
        
        CanvasGroup.alpha = 1;
    }
}
