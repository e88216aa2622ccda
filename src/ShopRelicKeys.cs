using System.Collections.Generic;

/// <summary>
/// The shop keys (RelicsSettings.Keys) and those lying in the level now: a key is generated in
/// one place at a time, and is free again when its branch goes away with the key still in it.
/// </summary>
public class ShopRelicKeys
{
    private readonly List<DraggingRelicDescription> GettingKeys = new List<DraggingRelicDescription>();

    public bool IsKey(DraggingRelicDescription relic)
    {
        return relic && ShortAccess.Relics.Keys != null && ShortAccess.Relics.Keys.Contains(relic);
    }

    /// <summary>
    /// The first of the relics that is a key not lying in the level already.
    /// </summary>
    public bool TryGetKeyOrDefault(List<DraggingRelicDescription> relics, out DraggingRelicDescription key)
    {
        for (int i = 0; i < relics.Count; i++)
        {
            if (IsKey(relics[i]) && !GettingKeys.Contains(relics[i]))
            {
                key = relics[i];
                return true;
            }
        }

        key = default;
        return false;
    }

    public void AddGettingKey(DraggingRelicDescription key)
    {
        if (!GettingKeys.Contains(key))
        {
            GettingKeys.Add(key);
        }
    }

    public void RemoveGettingKey(DraggingRelicDescription key)
    {
        GettingKeys.Remove(key);
    }
}
