// Stand-in for UnityEngine.Tilemaps' TileData (UnityEngine.TilemapModule): only what src/ uses.
namespace UnityEngine.Tilemaps
{
    public struct TileData
    {
        public Sprite sprite { get; set; }
    }
}
