/*
 * Holds the list of things currently dragged and answers whether any dragged resource entity
 * carries a given relic.
 */
using System.Collections.Generic;

public class DraggingStorage
{
    public IList<IDragging> Draggings = new List<IDragging>();
    public bool HasRelic(DraggingResourceDescription relic)
    {
        for (var i = 0; i < Draggings.Count; i++)
            if (Draggings[i] is ResourceEntity entity && entity.Relic == relic)
                return true;
        return false;
    }
}
