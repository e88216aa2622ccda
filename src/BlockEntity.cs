using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Object = UnityEngine.Object;

/// <summary>
/// One wall cell of a dungeon branch. A breakable block loses health to damage and dies at zero;
/// the ore or relic it holds is shown once the fog reveals it and drops as loot when it dies.
/// </summary>
public class BlockEntity : IDamagable, IDungeonTileEntity
{
    public event Action<IDamagable> OnDeath = delegate { };

    public Vector3Int BlockPosition { get; }
    /// <summary>
    /// Health -1 marks an unbreakable block.
    /// </summary>
    public bool IsBreakable => MaxHealth >= 0;
    public bool IsDeath { get; private set; }
    public int MaxHealth { get; }
    public int CurrentHealth { get; private set; }
    public bool IsTransparent => false;

    public bool ContainsResource => Resource && ResourcesCount > 0;
    public DraggingResourceDescription Resource { get; private set; }
    public int ResourcesCount { get; private set; }

    private BlockDescription Description;
    private Tilemap Decoration;
    private GizmosRender Render;
    private InjectedCreatingPrefabsFactory Factory;

    private SpriteRenderer ResourceMarker;
    private bool IsLooted;

    public BlockEntity(BlockDescription block, int hp, Vector3Int position, Tilemap decoration, GizmosRender render, InjectedCreatingPrefabsFactory factory)
    {
        Description = block;
        MaxHealth = hp;
        CurrentHealth = hp;
        BlockPosition = position;
        Decoration = decoration;
        Render = render;
        Factory = factory;
    }

    /// <summary>
    /// A hidden resource waits for the fog to reveal it; otherwise it is shown at once.
    /// </summary>
    public void SetResource(DraggingResourceDescription resource, int count, bool isHidden)
    {
        Resource = resource;
        ResourcesCount = count;

        if (!isHidden)
        {
            ShowBlockResource();
        }
    }

    /// <summary>
    /// Dead and unbreakable blocks take no damage. The block that dies raises OnDeath first, so
    /// its branch updates the layout, and then onBreak, which may collect the loot.
    /// </summary>
    public void TakeDamage(int damage, Vector2 from, Action<BlockEntity> onBreak = null)
    {
        if (!IsBreakable || IsDeath)
        {
            return;
        }

        CurrentHealth -= damage;
        if (CurrentHealth > 0)
        {
            return;
        }

        IsDeath = true;
        OnDeath(this);
        onBreak?.Invoke(this);
    }

    /// <summary>
    /// The loot of a dead block, handed out once: its resources plus additiveLoot more of a plain
    /// resource, thrown toward the point the block was broken from. Null when there is nothing.
    /// </summary>
    public IEnumerable<ResourceEntity> GetResource(Vector2 from, int additiveLoot = 0)
    {
        if (!IsDeath || IsLooted || !ContainsResource)
        {
            return null;
        }

        IsLooted = true;
        var count = Resource is DraggingRelicDescription ? ResourcesCount : ResourcesCount + additiveLoot;
        var result = new List<ResourceEntity>(count);
        for (int i = 0; i < count; i++)
        {
            result.Add(CreateResource(Resource, from));
        }

        return result;
    }

    /// <summary>
    /// Drops one item of the given resource from this cell.
    /// </summary>
    public ResourceEntity CreateResource(DraggingResourceDescription description, Vector2 from)
    {
        var resource = new ResourceEntity(description, Factory);
        resource.Generate(BlockPosition);
        resource.PushOut(from, description.DropForce);
        return resource;
    }

    /// <summary>
    /// Shows the held resource's icon over the block.
    /// </summary>
    public void ShowBlockResource()
    {
        if (ResourceMarker || !ContainsResource || IsDeath || !Decoration)
        {
            return;
        }

        ResourceMarker = new GameObject(Resource.Name + " marker").AddComponent<SpriteRenderer>();
        ResourceMarker.transform.parent = Decoration.transform;
        ResourceMarker.transform.position = Decoration.GetCellCenterWorld(BlockPosition);
        ResourceMarker.sprite = Resource.WalletResourceSprite;
        ResourceMarker.sortingLayerName = "Tilemap";
        ResourceMarker.sortingOrder = 2;
    }

    /// <summary>
    /// Writes the block's health and resource next to it in the debug drawing.
    /// </summary>
    public void DebugBlock()
    {
        if (Render && Decoration)
        {
            Render.AddText("block", Decoration.GetCellCenterWorld(BlockPosition),
                CurrentHealth + "/" + MaxHealth + (ContainsResource ? " " + Resource.Name + " x" + ResourcesCount : string.Empty));
        }
    }

    public void Dispose()
    {
        if (ResourceMarker)
        {
            Object.Destroy(ResourceMarker.gameObject);
        }

        ResourceMarker = null;
    }
}
