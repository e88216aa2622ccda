/*
 * Serializable per-clip settings, passed to the manager's Play, that choose the channel type,
 * looping mode, pause handling and volume.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioClipContext
{
    public ChannelType ChannelType;
    public AudioClip Clip;

    public bool IgnorePause = false;
    public bool Looping = false;
    public bool InfinityLoop = false;
    public float ClipVolume = 1f;
    public float Duration = 0.1f;

}
