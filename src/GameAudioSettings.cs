/*
 * Balance asset holding the audio tuning that the manager and its channels read: pool size, timing
 * windows, the channel prefab, the mixer with its exposed parameter names, and the clips for menu,
 * battle, gameplay and button sounds.
 */
using System.Collections.Generic;
using Balance;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Audio;
public class GameAudioSettings : BalanceObject
{
    [Space]
    public int DefaultEmptyChannelsCount;
    //Время за которое будет произведена проверка одного и того же клипа в другой обьект
    public float TimeRangeToRestartAudioChannel;

    [Header("Prefabs")]
    public AudioSource Prefab2D;
    public AudioSource Prefab3D;
    public AudioChannel AudioChannel;

    [Header("AudioMixer")]
    public AudioMixer AudioMixer;
    public AudioMixerGroup SoundMixerGroup;
    public AudioMixerGroup MusicMixerGroup;
    public string MasterVolumeParam;
    public string MusicVolumeParam;
    public string SoundVolumeParam;
    
    [Range(0f, 1f)]
    public float MaxMasterVolume = 0.6f;
    public float ListenerHeight = 1;
    public float SquashDistance = 10;

    public float FadeDuration = 10;
    
    /// <summary>
    /// Squared so it can be compared with sqrMagnitude, so 10 gives 100.
    /// </summary>
    public float SquashDistanceSqr => SquashDistance * SquashDistance;
    
    [Header("MenuMusic")]
    public AudioClipContext MainThemeMusic;
    public AudioClipContext BattleThemeMusic;
    
    public List<AudioClipContext> GameplayMusic;

    [Header("Sounds")]
    //Кнопка
    public AudioClipContext TapButton;
    public AudioClipContext TapButtonInactive;
}
