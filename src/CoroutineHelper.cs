/*
 * Runs coroutines for code that has no MonoBehaviour of its own, on a hidden host object that
 * survives scene loads. It can also append a completion callback to a coroutine and run
 * frame-based timers through that same wrapper.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

public class CoroutineHelper : MonoBehaviour
{
    static CoroutineHelper InternalInstance;

    /// <summary>
    /// The host is created on first access. HideAndDontSave and DontDestroyOnLoad keep it out of
    /// the hierarchy and alive across scenes.
    /// </summary>
    static CoroutineHelper Instance
    {
        get
        {
            if (!InternalInstance)
            {
                var go = new GameObject
                {
                    name = "CoroutineHelper",
                    hideFlags = HideFlags.HideAndDontSave
                };
                DontDestroyOnLoad(go);
                InternalInstance = go.AddComponent<CoroutineHelper>();
            }

            return InternalInstance;
        }
    }

    /// <summary>
    /// This stops every coroutine started here, including timers. Their completion callbacks do not
    /// run, because the wrapper never reaches its end.
    /// </summary>
    public static void Reset()
    {
        Instance.StopAllCoroutines();
    }

    public static Coroutine LaunchCoroutineWithCompletion(IEnumerator coroutine, Action onCompletedAction
        , bool callOnCompletedEvenExceptionOccurs = true)
    {
        return Instance.StartCoroutine(DoLaunchCoroutineWithCompletion(coroutine, onCompletedAction
            , callOnCompletedEvenExceptionOccurs));
    }

    public static Coroutine LaunchCoroutine(IEnumerator coroutine)
    {
        return Instance.StartCoroutine(coroutine);
    }

    /// <summary>
    /// A null handle is ignored.
    /// </summary>
    public static void CancelCoroutine(Coroutine coroutine)
    {
        if (coroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(coroutine);
        }
    }

    /// <summary>
    /// The wrapper steps the inner enumerator by hand, so that exceptions from MoveNext can be
    /// caught. A yield cannot sit inside a try that has a catch, which is why Current is copied out
    /// and yielded after the try.
    /// </summary>
    static IEnumerator DoLaunchCoroutineWithCompletion(IEnumerator coroutine, Action onCompletedAction
        , bool callOnCompletedEvenExceptionOccurs = true)
    {
        while (true)
        {
            object current;
            try
            {
                if (coroutine.MoveNext() == false)
                {
                    break;
                }

                current = coroutine.Current;
            }
            catch (Exception ex)
            {
                if (callOnCompletedEvenExceptionOccurs)
                {
                    onCompletedAction?.Invoke();
                }

                Log.e($"CoroutineHelper catch exception and throw it upper. OnCompleted action" +
                      $" {(callOnCompletedEvenExceptionOccurs ? "was" : "wasn't")} called. Ex: {ex}.");
                // здесь считаем, что если мы не смогли корректно обработать ситуацию, то делать дальше ничего не надо, так что пробрасываем исключение выше
                throw ex;
            }

            // Whatever the inner coroutine yields, such as a wait instruction, is passed on to
            // Unity unchanged.
            yield return current;
        }

        // The callback runs after normal completion, or after the inner coroutine breaks out
        // early.
        onCompletedAction?.Invoke();
    }

    /// <summary>
    /// The timer always runs through the completion wrapper. A cancelled timer still calls
    /// onCompletedAction once, and a lifeTime of 0 or less completes at once inside this call.
    /// </summary>
    public static void LaunchTimer(float lifeTime, Action onCompletedAction,
        CancellationToken token = default, Action<float> remainingCallback = null)
    {
        Instance.StartCoroutine(DoLaunchCoroutineWithCompletion(TimerCoroutine(lifeTime, remainingCallback, token),
            onCompletedAction));
    }

    static IEnumerator TimerCoroutine(float time, Action<float> timeRemainingCallback, CancellationToken token)
    {
        var t = 0f;
        while (t < time)
        {
            if (token.IsCancellationRequested)
            {
                timeRemainingCallback?.Invoke(0f);
                yield break;
            }

            // The callback fires after each frame's yield with the time left before that frame's
            // delta is added. For example, time 1 reports 1 first, then about 0.98 at 60 fps.
            yield return null;
            timeRemainingCallback?.Invoke(time - t);
            t += Time.deltaTime;
        }
    }
}
