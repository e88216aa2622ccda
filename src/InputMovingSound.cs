/*
 * Keeps at most one looping sound alive through a single cancellation source. Starting play hands
 * the source to the audio manager; cancelling it and nulling the field stops the loop and lets a
 * later frame start a fresh one.
 */
using System.Threading;
using UnityEngine;
using Zenject;

/// <summary>
/// Plays a looping move sound while there is input, and only when the spider is in Waiting or
/// WaitingInSpider status.
/// </summary>
public class InputMovingSound : MonoBehaviour
{
    [SerializeField]
    AudioClipContext Context;
    [Inject]
    IMovementInput Input;
    [Inject]
    SpiderEntity Spider;

    CancellationTokenSource Source;

    void Update()
    {
        if (Spider.CurrentStatus != SpiderEntity.SpiderStatus.Waiting && Spider.CurrentStatus != SpiderEntity.SpiderStatus.WaitingInSpider)
        {
            if (Source != null)
            {
                Source.Cancel();
                Source = null;
            }
            return;
        }
        // Each axis has a dead zone of 0.01 either way, so Horizontal 0.005 with Vertical 0 counts
        // as no input.
        if (Input.Horizontal > 0.01f || Input.Horizontal < -0.01f || Input.Vertical > 0.01f || Input.Vertical < -0.01f)
        {
            if (Source == null)
            {
                Source = new CancellationTokenSource();
                AdvancedAudioManager.Play(Context, default(AudioContext), false, Source);
            }
        }
        if (Source != null)
            if (Input.Horizontal <= 0.01f && Input.Horizontal >= -0.01f && Input.Vertical <= 0.01f && Input.Vertical >= -0.01f)
            {
                Source.Cancel();
                Source = null;
            }
    }
}
