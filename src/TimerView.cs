/*
 * Shows a countdown as text and, during the final seconds, turns it to the warning colour, pulses
 * its scale and plays a tick once per whole second.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimerView : MonoBehaviour
{
    /// <summary>
    /// The colon is escaped because TimeSpan custom formats need literal characters quoted.
    /// </summary>
    [SerializeField] private string TimeFormat = "mm\\:ss";
    [SerializeField] private TMP_Text TimerText;
    [SerializeField] [Space] private int ExclusiveAnimationSeconds = 10;
    [SerializeField] private Color NotWarningColor;
    [SerializeField] private Color WarningColor;
    [SerializeField] private AnimationCurve PulseCurve;
    [SerializeField] private AudioClipContext TickAudioContext;

    private int LastSecondsValue;

    public void SetTime(float seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        TimerText.text = time.ToString(TimeFormat);
        // The threshold is inclusive: with 10, a time of 10.4 seconds already shows the warning
        // colour.
        TimerText.color = time.TotalSeconds <= ExclusiveAnimationSeconds ? WarningColor : NotWarningColor;
        
        // The pulse fires only when the whole-second value changes; e.g. 9.9 and 9.2 share second
        // 9, so only the first of them triggers it.
        if (time.TotalSeconds <= ExclusiveAnimationSeconds && LastSecondsValue != (int) time.TotalSeconds)
        {
            StartCoroutine(ScaleAnimation());
            AdvancedAudioManager.Play(TickAudioContext, default, false);
        }
        LastSecondsValue = (int) time.TotalSeconds;
    }
    
    private IEnumerator ScaleAnimation()
    {
        float time = 0;
        while (time < 1)
        {
            // Scale is one plus the curve value at the elapsed time, over about one second of
            // frames.
            transform.localScale = Vector3.one + (Vector3.one * PulseCurve.Evaluate(time));
            yield return null;
            time += Time.deltaTime;
        }
    }
}
