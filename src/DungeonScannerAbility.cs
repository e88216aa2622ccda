/*
 * A shop ability that builds a report on the current world branch, with more detail at each relic
 * tier. SetSpider creates the hidden result view and subscribes to spider status changes, so it
 * must run before Activate or Dispose. SetWorld must also run before Activate. Init stores the
 * callback that enables the ability, tells it false at once, and from then on each status change
 * tells it whether the spider is immobilized and the ability unlocked.
 */
using Balance;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class DungeonScannerAbility : IPlayerAbility, IShopAbility, IDependenceOnSpider, System.IDisposable, IDependenceOnWorld
{
    [Inject] private DungeonScannerAbilityDescription Description;
    [Inject] private InjectedCreatingPrefabsFactory Factory;

    private SpiderEntity Spider;
    private WorldEntity World;
    private ScannerResultView View;
    private System.Action<bool> ChangeCanActivateAbilityState;

    public string Id => Description.Element.Id;
    /// <summary>
    /// Tiers stack: tier 1 sets the size term, tier 2 adds the anomaly count and tier 3 adds the
    /// resources. For example, CurrentTier 2 on a branch with a relic and no wow content shows the
    /// size term and anomaly count 1, and the resources panel stays hidden. The return value is a
    /// fixed 0.5.
    /// </summary>
    public float Activate()
    {
        View.gameObject.SetActive(true);
        var locSize = Description[World.CurrentBranch.Size];
        int anomalyCount = 0;
        // Every field is reset first, so sections above the current tier stay hidden: -1 hides a
        // quantity panel and null hides every resource image.
        View.SizeTermId = string.Empty;
        View.AnomalyQuantity = -1;
        View.ResourcesQuantity = -1;
        View.Resources = null;
        if (Description.Element.CurrentTier > 0)
        {
            View.SizeTermId = locSize.mTerm;
        }
        if (Description.Element.CurrentTier > 1)
        {
            int count = 0;
            if (World.CurrentBranch.IsContainsRelic)
                count++;
            if (World.CurrentBranch.IsContainsWowContent)
                count++;
            View.AnomalyQuantity = count;
        }
        if (Description.Element.CurrentTier > 2)
        {
            var list = new List<DraggingResourceDescription>();
            for (int i = 0; i < Description.SuchResources.Length; i++)
            {
                // anomalyCount adds up the amounts of all listed resource tags and is shown as the
                // resources quantity. Only tags with a positive amount are added to the image
                // list.
                var count = World.CurrentBranch[Description.SuchResources[i].ResourceTag];
                if (count > 0)
                    list.Add(Description.SuchResources[i]);
                anomalyCount += count;
            }
            View.ResourcesQuantity = anomalyCount;
            View.Resources = list;
        }
        return 0.5f;
    }

    public void Init(System.Action<bool> changeCanActivateAbilityState)
    {
        this.ChangeCanActivateAbilityState = changeCanActivateAbilityState;
        this.ChangeCanActivateAbilityState.Invoke(false);
    }

    public void SetSpider(SpiderEntity spider)
    {
        Spider = spider;
        Spider.OnChangeStatus += OnChangeSpiderStatus;
        View = Factory.Instantiate(Description.ViewPrefab);
        View.gameObject.SetActive(false);
    }

    private void OnChangeSpiderStatus(SpiderEntity.SpiderStatus Obj)
    {
        if (ChangeCanActivateAbilityState is null)
            return;
        // Activation is allowed only while the spider is immobilized and the ability is not
        // locked; any other status disables it.
        var value = Obj == SpiderEntity.SpiderStatus.Immobilized;
        ChangeCanActivateAbilityState.Invoke(value && !IsLocked);
    }

    public void Dispose()
    {
        Spider.OnChangeStatus -= OnChangeSpiderStatus;
    }

    public void SetWorld(WorldEntity world)
    {
        World = world;
    }
    public bool IsLocked { get; set; }
}
