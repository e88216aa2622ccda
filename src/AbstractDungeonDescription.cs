using Balance;
using UnityEngine;

/// <summary>
/// Balance data shared by rectangular dungeons: the range their width and height are rolled in.
/// </summary>
public abstract class AbstractDungeonDescription : BalanceObject
{
    public Vector2Int MinSize = new Vector2Int(10, 10);
    public Vector2Int MaxSize = new Vector2Int(20, 20);
}
