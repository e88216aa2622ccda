using Balance;
using UnityEngine.Tilemaps;

/// <summary>
/// One kind of wall block: the tile drawn on the decoration map for it.
/// </summary>
public class BlockDescription : BalanceObject
{
    public TileBase BlockTile;
}
