/*
 * Plays a click when the attached Button is clicked. The sound is either a custom clip, played
 * even during a pause, or the shared tap sound, chosen active or inactive by the button's
 * interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MusicButton : MonoBehaviour
{
    [SerializeField]
    bool PlayInactive;

    [SerializeField]
    bool CustomSound;
    [SerializeField]
    AudioClip Click;

    AudioClipContext ClipContext;

    Button Button;

    void Awake()
    {
        Button = GetComponent<Button>();
    }

    private void Start()
    {
        if (CustomSound)
        {
            ClipContext = new AudioClipContext() { ChannelType = ChannelType.Sounds, Clip = Click, IgnorePause = true };
        }

        Button.onClick.AddListener(OnButtonClickInternal);
    }

    private void OnDestroy()
    {
        Button.onClick.RemoveListener(OnButtonClickInternal);
    }

    protected void OnButtonClickInternal()
    {
        // PlayInactive allows the sound even when this component is disabled or its object is
        // inactive.
        if (isActiveAndEnabled || PlayInactive)
        {
            if (CustomSound)
            {
                AdvancedAudioManager.Play(ClipContext, default);
            }
            else
            {
                AdvancedAudioManager.PlayButtonUI(Button.interactable);
            }
        }
    }
}
