/*
 * Plays its configured clip through the manager once at Start when PlayOnStart is set.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    [SerializeField]
    private AudioClipContext AudioContext;

    [SerializeField] 
    bool PlayOnStart;

    void Start()
    {
        if(PlayOnStart)
            AdvancedAudioManager.Play(AudioContext, default);
    }
}
