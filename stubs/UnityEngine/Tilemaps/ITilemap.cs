// Stand-in for UnityEngine.Tilemaps' ITilemap (UnityEngine.TilemapModule), the tilemap as a tile sees it.
// src/ only passes it on.
namespace UnityEngine.Tilemaps
{
    public class ITilemap
    {
        internal readonly Tilemap m_Tilemap;

        internal ITilemap(Tilemap tilemap)
        {
            m_Tilemap = tilemap;
        }
    }
}
