using System;
using System.Collections.Generic;
using Physics.Triggers;
using Zenject;

/// <summary>
/// Relays scrap events and plays the harvester's feedback when one is registered.
/// </summary>
public class ScrapProvider : SessionEntityBase
{
    public event Action<List<DraggingResourceDescription>> OnScrapResources = (a) => { };
    public event Action<DraggingRelicDescription> OnScrapRelic = (a) => { };
    public event Action<ResourceEntity> OnScrapEntity = (a) => { };

    private Harvest Harvest;

    [Inject]
    private ProfileEntityContainer Profiles;

    public void InitView(Harvest harvest)
    {
        Harvest = harvest;
    }

    /// <summary>
    /// Raises events only for entities flagged as relics, and records the relic on the chosen
    /// profile, which opens the shop tiers planned on it and stops its generation. For null or
    /// non-relic entities it does nothing.
    /// </summary>
    public void NotifyScrap(ResourceEntity relic)
    {
        if (relic != null && relic.IsRelic)
        {
            Profiles.ChooseEntity.LockedGenerationRelics.Add(relic.Relic.Name);
            OnScrapRelic(relic.Relic);
            OnScrapEntity(relic);
            Harvest?.OnScrap();
        }
    }

    public void NotifyScrap(List<DraggingResourceDescription> scrap)
    {
        OnScrapResources(scrap);
        Harvest?.OnScrap();
    }
}
