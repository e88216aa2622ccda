// Stand-in for UnityEngine.Tilemaps' TileBase (UnityEngine.TilemapModule): only what src/ uses.
namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
        // Called by the Tilemap when the tile is placed in a cell.
        public virtual bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go)
        {
            return false;
        }

        // Fills in how the tile looks at the cell; the base leaves tileData as it is.
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }
    }
}
