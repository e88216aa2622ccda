// Stand-in for UnityEngine.Tilemaps' TilemapRenderer (UnityEngine.TilemapModule): a plain renderer.
namespace UnityEngine.Tilemaps
{
    public class TilemapRenderer : Renderer
    {
    }
}
