/*
 * Reads and fades an AudioMixer volume parameter, converting between the mixer's decibels and
 * linear volume with 10^(dB/20) and 20·log10.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public static class FadeMixerGroup
{
    public static float GetVolume(AudioMixer audioMixer, string audioMixerVolumeParam)
    {
        float currentVol;
        audioMixer.GetFloat(audioMixerVolumeParam, out currentVol);
        currentVol = Mathf.Pow(10, currentVol / 20);
        return currentVol;
    }
    
    public static IEnumerator StartFade(AudioMixer audioMixer, float targetVolume, string audioMixerVolumeParam)
    {
        float currentTime = 0;
        float currentVol;
        audioMixer.GetFloat(audioMixerVolumeParam, out currentVol);
        currentVol = Mathf.Pow(10, currentVol / 20);
        // Clamping to at least 0.0001 keeps Log10 finite; 0.0001 maps to -80 dB.
        float targetValue = Mathf.Clamp(targetVolume, 0.0001f, 1);
        float duration = 2;


        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // Interpolates in linear volume over a fixed 2 s. On the last frame t may pass 1,
            // which Lerp clamps.
            float newVol = Mathf.Lerp(currentVol, targetValue, currentTime / duration);
            audioMixer.SetFloat(audioMixerVolumeParam, Mathf.Log10(newVol) * 20);
            yield return null;
        }
    }
    
}
