/*
 * Fades a CanvasGroup's alpha as a window's open and close animation, optionally in reverse.
 * OnOpen and OnClose set raycast and interactable state, then drive the shared Fade loop, which
 * lerps alpha frame by frame using unscaled time. OnClose hands control back through its callback
 * once the end alpha is set. One cancellation source, cancelled in OnDestroy, stops pending fades
 * and skips their final steps.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Windows.Core.Abstractions;

public class CanvasGroupFadeAnimation : MonoBehaviour, IWindowAnimation
{
    [SerializeField] CanvasGroup CanvasGroup;

    [SerializeField] float AwaitedBeforeOpen;

    [SerializeField] float FadeSpeed;

    /// <summary>
    /// When set, opening fades alpha from 1 to 0 and closing from 0 to 1, and the interactable
    /// states flip to match.
    /// </summary>
    [SerializeField] bool IsInverse;
    
    /// <summary>
    /// When set, closing skips the fade and jumps straight to the end alpha.
    /// </summary>
    [SerializeField] bool IsOnOpenOnly;

    CancellationTokenSource TokenSource;

    void Awake()
    {
        TokenSource = new CancellationTokenSource();
    }

    void OnDestroy()
    {
        TokenSource.Cancel();
    }

    public async void OnOpen()
    {
        GroupInteractableState(IsInverse);
        // Mathf.Abs(1 - startValue) is the opposite end: 0 gives 1 and 1 gives 0.
        float startValue = IsInverse ? 1 : 0;
        CanvasGroup.alpha = startValue;

        await Task.Delay(TimeSpan.FromSeconds(AwaitedBeforeOpen));

        // The component may have been destroyed or disabled during the delay; Unity's overloaded
        // bool check on this catches destruction.
        if(this && isActiveAndEnabled)
        {
            await Fade(startValue, Mathf.Abs(1 - startValue));
            if (TokenSource.IsCancellationRequested)
            {
                return;
            }

            CanvasGroup.alpha = Mathf.Abs(1 - startValue);
            GroupInteractableState(!IsInverse);
        }
        
    }

    public async void OnClose(Action callBack)
    {
        GroupInteractableState(IsInverse);
        float startValue = IsInverse ? 0 : 1;

        if (!IsOnOpenOnly)
        {
            await Fade(startValue, Mathf.Abs(1 - startValue));
        }

        if (TokenSource.IsCancellationRequested)
        {
            return;
        }
        
        CanvasGroup.alpha = Mathf.Abs(1 - startValue);
        CanvasGroup.interactable = false;
        callBack.Invoke();
        GroupInteractableState(!IsInverse);
    }

    async Task Fade(float startValue, float endValue)
    {
        float t = 0;
        while (t <= 1f && !TokenSource.IsCancellationRequested)
        {
            CanvasGroup.alpha = Mathf.Lerp(startValue, endValue, t);
            // Unscaled time keeps the fade running while timeScale is zero; with FadeSpeed 2, t
            // passes 1 after about half a second.
            t += Time.unscaledDeltaTime * FadeSpeed;
            await Task.Yield();
        }

        // Snaps to the exact end value, since the last lerp step can stop short of t = 1.
        CanvasGroup.alpha = endValue;
    }

    void GroupInteractableState(bool state)
    {
        CanvasGroup.interactable = state;
        CanvasGroup.blocksRaycasts = state;
    }
}
