/*
 * Shows a floating pickup popup with a resource icon, its amount and an optional title, then moves
 * it upward while following a tracked position and destroys it when its time runs out. Init fills
 * the visuals and starts the flight. SetSpiderPosition must therefore be called first, because
 * each flight step invokes that delegate. Cancelling on destroy lets the flight loop stop instead
 * of moving a destroyed object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BeautyPickupUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform RectTransform;
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private TextMeshProUGUI ValueOutline;
    [SerializeField]
    private TextMeshProUGUI Value;
    [SerializeField]
    private LocalizedTextMeshProUGUI ChangerOutline;
    [SerializeField]
    private LocalizedTextMeshProUGUI Changer;

    /// <summary>
    /// Null before the flight starts and after it finishes normally.
    /// </summary>
    private CancellationTokenSource TokenSource;
    private Func<Vector2> SpiderPosition;

    private void OnDestroy()
    {
        TokenSource?.Cancel();
    }

    public void Init(ResourcePickData data, float speed, float time)
    {
        Icon.sprite = data.Resource.WalletResourceSprite;
        ValueOutline.text = data.Value.ToString();
        Value.text = data.Value.ToString();

        // Without a title, both title labels are hidden rather than left with stale text.
        if (data.ChangerName != null)
        {
            ChangerOutline.SetId(data.ChangerName.Term);
            Changer.SetId(data.ChangerName.Term);
        }
        else
        {
            ChangerOutline.gameObject.SetActive(false);
            Changer.gameObject.SetActive(false);
        }

        Fly(speed, time);
    }

    /// <summary>
    /// The position is recomputed at each step from the tracked point plus a growing upward offset,
    /// so the popup stays over a moving target. For example, with speed 2 and time 1.2 it rises
    /// about 2.4 canvas units before it is destroyed. Unscaled time keeps the motion independent of
    /// the game's time scale.
    /// </summary>
    private async void Fly(float speed, float time)
    {
        TokenSource = new CancellationTokenSource();
        float lifetime = time;
        Vector2 offsetPosition = Vector2.zero;

        do
        {
            RectTransform.anchoredPosition = SpiderPosition.Invoke() + offsetPosition;
            float timer = Time.unscaledTime;
            await Task.Delay(15, TokenSource.Token);

            if (TokenSource.IsCancellationRequested)
            {
                return;
            }

            // The elapsed time is measured rather than assumed to be 15 ms, because the delay can
            // overshoot.
            float deltaTime = Time.unscaledTime - timer;
            offsetPosition += speed * deltaTime * Vector2.up;
            lifetime -= deltaTime;
        }
        while (lifetime > 0);

        TokenSource = null;
        Destroy(gameObject);
    }

    public void SetSpiderPosition(Func<Vector2> spiderPosition)
    {
        SpiderPosition = spiderPosition;
    }
}
