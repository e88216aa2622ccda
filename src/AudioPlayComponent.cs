/*
 * Plays a given clip through a shared, reusable audio context.
 */
using UnityEngine;

public class AudioPlayComponent : MonoBehaviour
{
    [SerializeField] private AudioClipContext Context;

    public void PlaySound(AudioClip clip)
    {
        // Context is a single serialized object, so the clip stays assigned after the call and the
        // next PlaySound overwrites it.
        Context.Clip = clip;
        AdvancedAudioManager.Play(Context);
    }
}
