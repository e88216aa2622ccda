/*
 * Collects scrap events into grouped pickup entries and queues them in the wallet. On fixed ticks
 * it releases them one at a time, each with a popup over the spider. Popping the oldest entry is
 * what credits the wallet, and a cooldown separates pops, longer for entries with a title.
 * Initialize must run before any tick because it creates the popup canvas, and the spider must be
 * set before a popup asks for its position.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Zenject;

public class PlayerDraggingWalletEntity : IPlayerAbility, IInitializable, System.IDisposable, IFixedTickable, IDependenceOnSpider
{
    [Inject]
    private PlayerWalletEntity Wallet;
    [Inject]
    private ScrapProvider Provider;
    [Inject]
    private PlayerWalletDescription Description;
    private SpiderEntity Spider;

    /// <summary>
    /// World-space shift from the spider position to the popup anchor.
    /// </summary>
    private readonly Vector2 Offset = new Vector2(-0.5f, 0f);
    private Canvas Canvas;
    private RectTransform CanvasRect;
    /// <summary>
    /// Reused buffer, cleared after each scrap event so counts don't carry into the next event.
    /// </summary>
    private List<ResourcePickData> ScrapData = new List<ResourcePickData>();

    private float NextPopTime;
    /// <summary>
    /// Example: a 0.5 s cooldown after a pop at 3.0 s allows the next pop only after 3.5 s, and
    /// only while the queue has entries.
    /// </summary>
    private bool CanPop => Time.timeSinceLevelLoad > NextPopTime && Wallet.ResourcesOrder.Count > 0;

    /// <summary>
    /// Example: the list [A, B, A] becomes the entries A×2 and B×1, queued in order of first
    /// appearance.
    /// </summary>
    private void OnScrapResources(List<DraggingResourceDescription> resources)
    {
        for (int i = 0; i < resources.Count; i++)
        {
            UpdateScrapData(resources[i]);
        }

        for (int i = 0; i < ScrapData.Count; i++)
        {
            Wallet.Add(ScrapData[i]);
        }

        ScrapData.Clear();
    }

    private void UpdateScrapData(DraggingResourceDescription resource)
    {
        for (int i = 0; i < ScrapData.Count; i++)
        {
            // Entries are matched by reference to the resource description object.
            if (ScrapData[i].Resource == resource)
            {
                ScrapData[i].Value++;
                return;
            }
        }

        ScrapData.Add(new ResourcePickData(resource, 1));
    }

    public void Initialize()
    {
        Provider.OnScrapResources += OnScrapResources;
        Canvas = Object.Instantiate(Description.PopupCanvas);
        Canvas.SetCameraToMain();
        CanvasRect = Canvas.GetComponent<RectTransform>();
    }

    public void Dispose()
    {
        Provider.OnScrapResources -= OnScrapResources;
    }

    void IFixedTickable.FixedTick()
    {
        if (CanPop)
        {
            ResourcePickData data = Wallet.PopOrder();
            BeautyPickupUI beauty = Object.Instantiate(Description.BeautyPickup, Canvas.transform);
            // Set before Init because Init starts the flight, which reads the position at once.
            beauty.SetSpiderPosition(GetPosition);
            beauty.Init(data, Description.PopupFlySpeed, Description.PopupFlyTime);
            float cooldown = data.ChangerName != null ? Description.PopupCooldownWithTitle : Description.PopupCooldown;
            NextPopTime = Time.timeSinceLevelLoad + cooldown;
        }
    }

    /// <summary>
    /// Evaluated again at each popup step, so popups follow the spider as it moves.
    /// </summary>
    private Vector2 GetPosition() => Canvas.GetCanvasPositionFromWorld(CanvasRect, Spider.Position + Offset);

    void IDependenceOnSpider.SetSpider(SpiderEntity spider)
    {
        Spider = spider;
    }

    public bool IsLocked { get; set; }
}
