/*
 * Pauses each listed audio channel while this component is enabled and resumes them when it is
 * disabled, by calling AdvancedAudioManager.ChannelPause with true or false.
 */
using UnityEngine;
using Zenject;

public class DisableChannelsState : MonoBehaviour
{
    [SerializeField] ChannelType[] channels;

    void OnEnable()
    {
        for (int i =0; i < channels.Length; i++)
        {
            AdvancedAudioManager.ChannelPause(channels[i], true);
        }
    }

    void OnDisable()
    {
        for (int i =0; i < channels.Length; i++)
        {
            AdvancedAudioManager.ChannelPause(channels[i], false);
        }
    }
}
