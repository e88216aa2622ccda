using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loops the selected frames on a button's image while it is selected and shows the unselected
/// sprite otherwise. Frames advance in unscaled time, so paused menus still animate.
/// </summary>
[RequireComponent(typeof(Image))]
public class ButtonSpriteAnimationBehaviour : MonoBehaviour
{
    [SerializeField] private Sprite UnselectedSprite;
    [SerializeField] private Sprite[] SelectedFrames;
    [SerializeField] private float FramesPerSecond = 12f;

    private Image image;
    private bool IsSelected;
    private float FrameTime;

    /// <summary>
    /// Looked up on first use, since the selectable may call SetSelect before this Awake.
    /// </summary>
    private Image Image => image ? image : image = GetComponent<Image>();

    public void SetSelect(bool selected)
    {
        IsSelected = selected;
        FrameTime = 0f;
        Image.sprite = selected && SelectedFrames.Length > 0 ? SelectedFrames[0] : UnselectedSprite;
    }

    private void Update()
    {
        if (!IsSelected || SelectedFrames.Length < 2)
            return;

        FrameTime += Time.unscaledDeltaTime;
        Image.sprite = SelectedFrames[(int)(FrameTime * FramesPerSecond) % SelectedFrames.Length];
    }
}
