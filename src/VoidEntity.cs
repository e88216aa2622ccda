using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// An empty pocket in a branch. It stays covered until the fog reaches it, and the fog passes
/// through it.
/// </summary>
public class VoidEntity : IDungeonTileEntity
{
    public bool IsTransparent => true;

    private Tilemap Decoration;
    private Vector3Int Position;

    public VoidEntity(TileBase transparentTile, Tilemap decoration, Vector3Int position)
    {
        Decoration = decoration;
        Position = position;
        Decoration.SetTile(Position, transparentTile);
    }

    public void ShowBlockResource()
    {
        if (Decoration)
        {
            Decoration.SetTile(Position, null);
        }
    }
}
