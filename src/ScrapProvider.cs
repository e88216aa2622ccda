using System;
using System.Collections.Generic;
using Physics.Triggers;

/// <summary>
/// Relays scrap events and plays the harvester's feedback when one is registered.
/// </summary>
public class ScrapProvider : SessionEntityBase
{
    public event Action<List<DraggingResourceDescription>> OnScrapResources = (a) => { };
    public event Action<DraggingRelicDescription> OnScrapRelic = (a) => { };
    public event Action<ResourceEntity> OnScrapEntity = (a) => { };

    private Harvest Harvest;

    public void InitView(Harvest harvest)
    {
        Harvest = harvest;
    }

    /// <summary>
    /// Raises events only for entities flagged as relics. For null or non-relic entities it does
    /// nothing.
    /// </summary>
    public void NotifyScrap(ResourceEntity relic)
    {
        if (relic != null && relic.IsRelic)
        {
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
