using Balance;
using UnityEngine;

/// <summary>
/// A collectable resource kind: its wallet tag and icon, and the loot prefab dropped in the level.
/// </summary>
public class DraggingResourceDescription : BalanceObject
{
    /// <summary>
    /// Kept equal to the asset name, so it can be read off the main thread during generation.
    /// </summary>
    public string Name;
    public ResourceTag ResourceTag;
    public Sprite WalletResourceSprite;
    public ResourceView Prefab;
    public bool IsIgnoreHoover;
    /// <summary>
    /// How much the item slows the hero that drags it.
    /// </summary>
    public int Weight = 1;
    /// <summary>
    /// Impulse that throws a dropped item toward the point the block was broken from.
    /// </summary>
    public float DropForce = 1f;

    protected virtual void OnEnable()
    {
        Name = name;
    }
}
