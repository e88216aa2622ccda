using System.Collections.Generic;
using Zenject;

/// <summary>
/// A blueprint lying in a wow room: it looks like the blueprint and gives one of its variant
/// relics, one the profile has not locked yet, chosen again whenever the spider docks at its
/// branch.
/// </summary>
public class RelicEntity : ResourceEntity
{
    [Inject] private ProfileEntityContainer Profiles;
    [Inject] private SpiderEntity Spider;
    [Inject] private WorldEntity World;

    private readonly List<DraggingRelicDescription> Variants = new List<DraggingRelicDescription>();
    private DraggingRelicDescription Variant;
    private DungeonBranchEntity Branch;

    /// <summary>
    /// The chosen variant; the blueprint itself while none is free.
    /// </summary>
    public override DraggingRelicDescription Relic => Variant ? Variant : base.Relic;

    public RelicEntity(DraggingRelicDescription bluePrint, InjectedCreatingPrefabsFactory factory) : base(bluePrint, factory)
    {
        factory.Inject(this);
    }

    public void SetVariants(List<DraggingRelicDescription> variants)
    {
        Variants.Clear();
        Variants.AddRange(variants);
        ChooseVariant();
    }

    public void SubscribeToSpiderDocking(DungeonBranchEntity branch)
    {
        Branch = branch;
        Spider.OnDockingCompleted += OnSpiderDocking;
    }

    public override void Dispose()
    {
        base.Dispose();
        Spider.OnDockingCompleted -= OnSpiderDocking;
    }

    private void OnSpiderDocking()
    {
        if (World.CurrentBranch == Branch)
        {
            ChooseVariant();
        }
    }

    private void ChooseVariant()
    {
        var profile = Profiles.ChooseEntity;
        var free = Variants.FindAll(x => x && (profile == null || !profile.HasRelic(x)));
        Variant = free.Count > 0 ? free[UnityEngine.Random.Range(0, free.Count)] : null;
    }
}
