/*
 * Plays scrolling credits. On each enable it clones the template text once per term in Texts, then
 * fades in an optional background. After the fade it moves the first line up at Speed per second
 * in unscaled time and stacks the rest below it. Any key, a navigation confirm, cancel or start,
 * or the last line leaving the screen ends the run. If the Room window is open the credits close
 * themselves; otherwise the menu scene is loaded.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Windows.Core;
using Zenject;

public class CreditsWindow : MonoBehaviour
{
    public List<string> Texts = new List<string>();
    [SerializeField]
    private WindowAsset Current;
    [SerializeField]
    private WindowAsset Room;
    [SerializeField]
    private string MenuSceneName;
    [SerializeField]
    private Graphic BackgroundFadeGraphic;
    [Inject]
    private LoadSceneEntity LoadScene;
    public GameObject Background;
    public TextMeshProUGUI TextRef;
    public float Speed;
    public float Offset;
    public float FadeSecondsTime;
    public float EndFadeValue;
    private List<TextMeshProUGUI> CurrentCredits = new List<TextMeshProUGUI>();
    private bool skipFirstFrame = true;
    private bool IsFinished;
    private bool IsCompleted;
    /// <summary>
    /// True while the Room window is open. This decides both whether the background is shown and
    /// how the credits exit.
    /// </summary>
    private bool IsMenuCredits => WindowsAggregator.IsWindowOpened(Room);
    private Color BackgroundColor;
    private float T;


    protected INavigationInput NavigationInput;

    [Inject]
    private void Inject(INavigationInput navInput)
    {
        NavigationInput = navInput;
    }

    private void OnEnable()
    {
        NavigationInput.OnConfirm += GamepadKeyPress;
        NavigationInput.OnCancel += GamepadKeyPress;
        NavigationInput.OnStart += GamepadKeyPress;

        IsCompleted = IsFinished = false;
        T = 0f;
        Background.SetActive(IsMenuCredits);
        TextRef.gameObject.SetActive(false);
        // A fresh copy of the template is made for every text on each enable; the lines of an
        // earlier opening are dropped first.
        foreach (var credit in CurrentCredits)
            Destroy(credit.gameObject);
        CurrentCredits.Clear();
        foreach (var text in Texts)
        {
            TextMeshProUGUI newText = Instantiate(TextRef, TextRef.transform.parent);
            newText.GetComponent<LocalizedTextMeshProUGUI>().SetId(text);
            newText.gameObject.SetActive(true);
            newText.rectTransform.anchoredPosition = Vector2.zero;
            CurrentCredits.Add(newText);
        }

        if (BackgroundFadeGraphic)
        {
            BackgroundColor = BackgroundFadeGraphic.color;
            BackgroundColor.a = 0f;
            BackgroundFadeGraphic.color = BackgroundColor;
        }
    }

    private void OnDisable()
    {
        NavigationInput.OnConfirm -= GamepadKeyPress;
        NavigationInput.OnCancel -= GamepadKeyPress;
        NavigationInput.OnStart -= GamepadKeyPress;
    }

    private void GamepadKeyPress()
    {
        GoToMainMenu();
    }

    private void Update()
    {

        if (IsCompleted)
            return;
            
        // The first Update after start, and after each GoToMainMenu, returns before the
        // Input.anyKeyDown test.
        if (skipFirstFrame)
        {
            skipFirstFrame = false;
            return;
        }
            

        if (BackgroundFadeGraphic && T < 1f)
        {
            // T grows by unscaledDeltaTime / FadeSecondsTime, so with 2 seconds the alpha reaches
            // EndFadeValue after 2 s. Scrolling waits until then.
            T += Time.unscaledDeltaTime * (1f/FadeSecondsTime);
            BackgroundColor.a = Mathf.Lerp(0f, EndFadeValue, T);
            BackgroundFadeGraphic.color = BackgroundColor;
            return;
        }

        var lastSpawnedCreditObject = CurrentCredits[CurrentCredits.Count - 1];
        // Subtracts the last line's height from its anchored y, and the run ends once that value
        // passes Screen.height.
        if (Input.anyKeyDown || IsFinished || lastSpawnedCreditObject.rectTransform
             .anchoredPosition.y - lastSpawnedCreditObject.rectTransform.sizeDelta.y > Screen.height)
        {
            GoToMainMenu();
            return;
        }

        CurrentCredits[0].rectTransform.anchoredPosition += Speed * Time.unscaledDeltaTime * Vector2.up;

        for (int textIndex = 1; textIndex < CurrentCredits.Count; textIndex++)
        {
            var oldText = CurrentCredits[textIndex - 1];
            var pos = CurrentCredits[textIndex].rectTransform.anchoredPosition;
            // Each line sits below the previous one by that line's height plus Offset. A line at y
            // 100 with height 40 and Offset 10 puts the next line at y 50.
            pos.y = oldText.rectTransform.anchoredPosition.y - oldText.rectTransform.sizeDelta.y - Offset;
            CurrentCredits[textIndex].rectTransform.anchoredPosition = pos;
        }
    }

    private void GoToMainMenu()
    {
        // IsCompleted stops Update until the next enable resets it.
        IsCompleted = true;
        skipFirstFrame = true;
        if (IsMenuCredits)
            WindowsAggregator.CloseWindow(Current.ID);
        else
        {
            LoadScene.LoadSceneAsync(MenuSceneName, false);
        }
    }


}
