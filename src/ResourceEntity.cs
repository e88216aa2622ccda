using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A loose loot or relic item in the level: the view spawned from its description's prefab, which
/// the hoover pulls, the hero drags and the harvester scraps.
/// </summary>
public class ResourceEntity : IDragging
{
    public event Action OnRoppingBreak = () => { };

    public DraggingResourceDescription Description { get; }
    /// <summary>
    /// The relic this item gives when scrapped; null for plain resources.
    /// </summary>
    public virtual DraggingRelicDescription Relic => Description as DraggingRelicDescription;
    public bool IsRelic => Relic;
    public bool IsIgnoreHoover => Description.IsIgnoreHoover;
    public ResourceView View { get; private set; }
    public Vector2 Position => View ? (Vector2)View.transform.position : (Vector2)GeneratedPosition;
    public int Weight => Description.Weight;

    protected InjectedCreatingPrefabsFactory Factory;
    private Vector3 GeneratedPosition;

    public ResourceEntity(DraggingResourceDescription description, InjectedCreatingPrefabsFactory factory)
    {
        Description = description;
        Factory = factory;
    }

    /// <summary>
    /// Spawns the view in the centre of the cell. The level grid sits at the origin with unit
    /// cells (WallEntity builds it so), so a cell's centre is the cell plus half a unit.
    /// </summary>
    public virtual void Generate(Vector3Int cell)
    {
        GeneratedPosition = new Vector3(cell.x + 0.5f, cell.y + 0.5f);
        View = Factory.Instantiate(Description.Prefab, GeneratedPosition, Quaternion.identity);
        View.OnRoppingBreak += RaiseRoppingBreak;
    }

    /// <summary>
    /// Moves the item toward the given position; a zero force does nothing.
    /// </summary>
    public void PushOut(Vector3 position, float force)
    {
        if (force != 0 && View)
        {
            View.PushToDirection((Vector2)position - Position, force);
        }
    }

    /// <summary>
    /// Dropped from the rope, the item falls freely again.
    /// </summary>
    public void OnDrop()
    {
        if (View)
        {
            View.ChangeFreezeState(false);
        }
    }

    public virtual void Dispose()
    {
        if (View)
        {
            View.OnRoppingBreak -= RaiseRoppingBreak;
            GeneratedPosition = View.transform.position;
            Object.Destroy(View.gameObject);
        }
    }

    private void RaiseRoppingBreak()
    {
        OnRoppingBreak();
    }
}
