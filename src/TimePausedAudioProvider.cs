/*
 * Mirrors the injected time object's pause state onto the listed channel types through the
 * manager.
 */
using UnityEngine;
using Zenject;

public class TimePausedAudioProvider : MonoBehaviour
{
    [SerializeField] private ChannelType[] PausedChannels;

    [Inject] TimeEntity Time;

    void Awake()
    {
        Time.OnPauseStateChanged += OnChangePauseState;
    }

    void OnDestroy()
    {
        Time.OnPauseStateChanged -= OnChangePauseState;
        // Unpausing on destroy keeps the listed channels from staying paused after this provider
        // is gone.
        OnChangePauseState(false);
    }

    void OnChangePauseState(bool state)
    {
        for (var i = 0; i < PausedChannels.Length; i++)
        {
            AdvancedAudioManager.ChannelPause(PausedChannels[i], state);
        }
    }
}
