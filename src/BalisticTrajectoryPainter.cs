/*
 * Draws a predicted ballistic arc as a row of pooled dots under DotsParent. Init must run first:
 * it creates hidden dots and caches spacing, start offset and BaseSpeed. After that, Show and Hide
 * toggle the dots and Repaint places them along the arc for a launch direction. UnpinForTime
 * detaches the dot parent so the arc stays frozen in the world for a while, and IsPinned blocks
 * Repaint until it is reattached.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class BalisticTrajectoryPainter : MonoBehaviour
{
    [SerializeField] private Transform DotsParent;
    [SerializeField] private GameObject DotPrefab;
    [SerializeField] private ProjectileDescription ProjectileDescription;
    [SerializeField] private TalentParameterTag Speed;

    /// <summary>
    /// Shared by UnpinForTime and OnDestroy, so a newer unpin or destruction cancels a pending
    /// reattach.
    /// </summary>
    private CancellationTokenSource CancellationToken;
    private List<Transform> Dots;
    private IParamsProvider ParamsProvider;

    private float DotsInterval;
    private float PaintOffset;
    private float BaseSpeed;

    public void OnDestroy()
    {
        CancellationToken?.Cancel();
        // While pinned, DotsParent is a child and is destroyed with this object; once unpinned it
        // sits at the scene root and must be destroyed here.
        if (IsPinned == false && DotsParent != null)
            Destroy(DotsParent.gameObject);
    }

    public void Init(IParamsProvider provider, int dotCount, float dotsInterval, float paintOffset)
    {
        ParamsProvider = provider;

        Dots = new List<Transform>(dotCount);
        for (int i = 0; i < dotCount; i++)
        {
            GameObject dot = Instantiate(DotPrefab, DotsParent);
            dot.SetActive(false);
            Dots.Add(dot.transform);
        }

        DotsInterval = dotsInterval;
        PaintOffset = paintOffset;
        // Midpoint of the projectile speed range, e.g. (10, 20) gives 15, before the talent
        // parameter is applied in Repaint.
        BaseSpeed = (ProjectileDescription.Speed.y + ProjectileDescription.Speed.x) / 2;
    }

    public void Show()
    {
        for (int i = 0; i < Dots.Count; i++)
        {
            Dots[i].gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        for (int i = 0; i < Dots.Count; i++)
        {
            Dots[i].gameObject.SetActive(false);
        }
    }

    bool IsPinned = true;

    public void Repaint(Vector2 direction, float gravityPower = 0f)
    {
        if (IsPinned == false)
            return;

        Vector2 velocity = ParamsProvider.ApplyParameter(Speed, BaseSpeed) * direction.normalized;
        Vector2 position = DotsParent.position;
        Vector2 gravity = ProjectileDescription.Gravity;

        float t = PaintOffset;
        for (int i = 0; i < Dots.Count; i++)
        {
            // Position at time t is origin + v·t − gravityPower·g·t²/2; with PaintOffset 0.1,
            // DotsInterval 0.05 and 20 dots, t runs 0.1, 0.15 … 1.05.
            Dots[i].position = position + velocity * t - gravityPower * t * t * gravity / 2;
            t += DotsInterval;
        }
    }

    public async void UnpinForTime(float time)
    {
        CancellationToken?.Cancel();
        CancellationToken = new CancellationTokenSource();

        IsPinned = false;
        DotsParent.SetParent(null);

        try
        {
            // Seconds become milliseconds, e.g. 0.2 gives 200.
            await Task.Delay((int)(time * 1000), CancellationToken.Token);
        }
        catch (TaskCanceledException)
        {
            // When a newer call or OnDestroy cancels the wait, the reattach below is skipped.
            return;
        }
        
        DotsParent.SetParent(transform);
        DotsParent.localPosition = Vector3.zero;
        IsPinned = true;
        CancellationToken = null;
    }
}
