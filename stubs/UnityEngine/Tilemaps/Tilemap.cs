// Stand-in for UnityEngine.Tilemaps' Tilemap (UnityEngine.TilemapModule): only what src/ and the other stand-ins use.
// Tiles are kept per cell; cell <-> world conversion goes through the parent Grid (GridLayout).
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class Tilemap : GridLayout
    {
        private Dictionary<Vector3Int, TileBase> m_Tiles = new Dictionary<Vector3Int, TileBase>();

        // Placing a tile starts it up, as Unity does; null clears the cell.
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                m_Tiles.Remove(position);
                return;
            }
            m_Tiles[position] = tile;
            tile.StartUp(position, new ITilemap(this), null);
        }

        public TileBase GetTile(Vector3Int position)
        {
            return m_Tiles.TryGetValue(position, out TileBase tile) && tile != null ? tile : null;
        }

        public bool HasTile(Vector3Int position) => GetTile(position) != null;

        // Nothing is drawn, so there is nothing to redraw.
        public void RefreshTile(Vector3Int position)
        {
        }

        // The smallest block holding every placed tile (as after CompressBounds); empty when there are none.
        public BoundsInt cellBounds
        {
            get
            {
                bool any = false;
                Vector3Int min = Vector3Int.zero;
                Vector3Int max = Vector3Int.zero;
                foreach (KeyValuePair<Vector3Int, TileBase> pair in m_Tiles)
                {
                    if (pair.Value == null)
                    {
                        continue;
                    }
                    Vector3Int p = pair.Key;
                    if (!any)
                    {
                        min = p;
                        max = p;
                        any = true;
                        continue;
                    }
                    min = new Vector3Int(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3Int(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return any ? new BoundsInt(min, max - min + Vector3Int.one) : new BoundsInt(Vector3Int.zero, Vector3Int.zero);
            }
        }
    }
}
