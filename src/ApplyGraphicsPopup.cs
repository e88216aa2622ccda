/*
 * Shows a confirmation popup with a countdown and reports the choice through the
 * TaskCompletionSource that Init returns: Apply gives true, while Decline or running out of time
 * gives false. Init must run before a button is clicked, since the buttons complete the source
 * Init creates.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ApplyGraphicsPopup : MonoBehaviour
{
    [SerializeField]
    private LocalizedTextMeshProUGUI TimerText;
    [SerializeField]
    private LocalizedString TimerSecString;
    [SerializeField]
    private Button ApplyButton;
    [SerializeField]
    private Button DeclineButton;

    private Coroutine TimerCoroutine;
    private TaskCompletionSource<bool> graphicApplyCompletionSource;

    public TaskCompletionSource<bool> Init(float secondsDelay)
    {
        gameObject.SetActive(true);
        graphicApplyCompletionSource = new TaskCompletionSource<bool>();
        TimerCoroutine = StartCoroutine(SetTimer(secondsDelay));
        return graphicApplyCompletionSource;
    }

    private void Awake()
    {
        ApplyButton.onClick.AddListener(() => { SetResultAndQuit(true); });
        DeclineButton.onClick.AddListener(() => { SetResultAndQuit(false); });
    }
    private void OnDestroy()
    {
        ApplyButton.onClick.RemoveAllListeners();
        DeclineButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Counts in real seconds, so it keeps running when the time scale is zero. A delay of 3 shows
    /// 3, 2, 1 and resolves false after three seconds.
    /// </summary>
    private IEnumerator SetTimer(float secondsDelay)
    {
        float timer = secondsDelay;
        while (timer > 0)
        {
            TimerText.LocalizeTarget.text = Localization.GetTranslation(TimerText.Id) + " "
                + SetSecondsInText(timer, Localization.GetTranslation(TimerSecString.Term));

            yield return new WaitForSecondsRealtime(1);
            timer -= 1;
        }

        graphicApplyCompletionSource.TrySetResult(false);
        gameObject.SetActive(false);
    }

    private string SetSecondsInText(float seconds, string text)
    {
        if (text == null) return string.Empty;
        // Drops each "#" from the translated text and puts the number in front.
        string returnedText = text.Replace("#", "");
        return returnedText.Insert(0, seconds.ToString());
    }

    private void SetResultAndQuit(bool result)
    {
        AdvancedAudioManager.PlayButtonUI();
        graphicApplyCompletionSource.SetResult(result);
        StopCoroutine(TimerCoroutine);
        gameObject.SetActive(false);
    }
}
