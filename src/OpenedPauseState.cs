/*
 * Pauses the injected TimeEntity a set delay after enabling and resumes it a set delay after
 * disabling, passing itself as the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class OpenedPauseState : MonoBehaviour
{
    [Inject] TimeEntity Time;

    [SerializeField] float OnEnableAwaitingToState;
    [SerializeField] float OnDisableAwaitingToState;
    float Scale;
    /// <summary>
    /// Marks the current enable cycle; OnDisable cancels it so a pending pause never fires after
    /// disabling.
    /// </summary>
    CancellationTokenSource EnabledToken;

    async void OnEnable()
    {
        if (Time == null)
        {
            return;
        }

        EnabledToken = new CancellationTokenSource();
        try
        {
            await Task.Delay(TimeSpan.FromSeconds(OnEnableAwaitingToState), EnabledToken.Token);
        }
        catch (TaskCanceledException)
        {
            return;
        }
        Time.Pause(this);
    }

    async void OnDisable()
    {
        if (Time == null)
        {
            return;
        }

        var token = EnabledToken;
        token.Cancel();

        await Task.Delay(TimeSpan.FromSeconds(OnDisableAwaitingToState));
        // If the component was re-enabled during the wait, a new token has replaced this one, so
        // Play is skipped and the new pause stands.
        if (EnabledToken == token)
        {
            Time.Play(this);
        }
        token.Dispose();
    }
}
