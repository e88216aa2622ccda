/*
 * Holds per-tag resource totals plus a first-in, first-out queue of pending pickups that are not
 * yet counted. Add only enqueues. PopOrder moves the oldest entry into the totals, which raises
 * OnResourceChanged through the indexer, so observers see totals change one pickup at a time.
 */
using System;
using System.Collections.Generic;

public class ResourcePickData
{
    public DraggingResourceDescription Resource;
    public LocalizedString ChangerName;
    public int Value;

    public ResourcePickData(DraggingResourceDescription resource, int value, LocalizedString changerName = null)
    {
        Resource = resource;
        Value = value;
        ChangerName = changerName;
    }
}

public class PlayerWalletEntity
{
    private IDictionary<ResourceTag, int> Resources = new Dictionary<ResourceTag, int>();
    public List<ResourcePickData> ResourcesOrder = new List<ResourcePickData>();

    /// <summary>
    /// Starts with an empty handler so raising it needs no null check.
    /// </summary>
    public event Action<ResourceTag, int> OnResourceChanged = (a, b) => { };

    public event Action<ResourceTag, int> OnResourceOrderChanged = (a, b) => { };

    /// <summary>
    /// A missing tag reads as 0. Setting adds the key when needed and always raises
    /// OnResourceChanged, even when the value is unchanged.
    /// </summary>
    public int this[ResourceTag id]
    {
        get
        {
            if (Resources.ContainsKey(id))
            {
                return Resources[id];
            }
            return 0;
        }
        set
        {
            if (!Resources.ContainsKey(id))
            {
                Resources.Add(id, 0);
            }

            Resources[id] = value;
            OnResourceChanged(id, value);
        }
    }

    public void Add(ResourcePickData data)
    {
        ResourcesOrder.Add(data);
    }

    public void Add(DraggingResourceDescription resource, int value, LocalizedString changerName = null)
    {
        ResourcesOrder.Add(new ResourcePickData(resource, value, changerName));
    }

    /// <summary>
    /// Returns null on an empty queue. Example: with totals {A: 3} and A×2 at the head, the total
    /// becomes 5, listeners receive (A, 5), and the entry is removed and returned.
    /// </summary>
    public ResourcePickData PopOrder()
    {
        if (ResourcesOrder.Count == 0)
        {
            return null;
        }

        ResourcePickData firstData = ResourcesOrder[0];
        ResourceTag id = firstData.Resource.ResourceTag;
        this[id] += firstData.Value;
        ResourcesOrder.RemoveAt(0);

        return firstData;
    }
}
