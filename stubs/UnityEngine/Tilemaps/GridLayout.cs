// Stand-in for UnityEngine's GridLayout (UnityEngine.GridModule): only what src/ and the other stand-ins use.
// Cells are laid out rectangularly: cell (x, y, z) starts at local (x, y, z) * cellSize.
namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        // The Grid whose cellSize applies; a Grid is its own, a Tilemap uses the Grid above it.
        internal virtual Grid LayoutGrid => GetComponentInParent<Grid>(true);

        internal Vector3 CellSize => LayoutGrid != null ? LayoutGrid.cellSize : new Vector3(1f, 1f, 0f);

        // Local position of the cell's origin corner.
        internal Vector3 CellToLocal(Vector3Int cell)
        {
            Vector3 s = CellSize;
            return new Vector3(cell.x * s.x, cell.y * s.y, cell.z * s.z);
        }

        // The cell that holds a local position; with a zero cell depth every z falls in layer 0.
        internal Vector3Int LocalToCell(Vector3 local)
        {
            Vector3 s = CellSize;
            return new Vector3Int(
                Axis(local.x, s.x),
                Axis(local.y, s.y),
                Axis(local.z, s.z));
        }

        private static int Axis(float value, float size)
        {
            if (size == 0f)
            {
                return 0;
            }
            // A small tolerance keeps points that land on a cell edge through float error in the upper cell.
            return Mathf.FloorToInt(value / size + 1e-5f);
        }

        public Vector3 CellToWorld(Vector3Int cellPosition) => transform.TransformPoint(CellToLocal(cellPosition));

        public Vector3Int WorldToCell(Vector3 worldPosition) => LocalToCell(transform.InverseTransformPoint(worldPosition));

        // The middle of the cell in x and y; z at the cell's origin.
        public Vector3 GetCellCenterWorld(Vector3Int position)
        {
            Vector3 s = CellSize;
            return transform.TransformPoint(CellToLocal(position) + new Vector3(s.x * 0.5f, s.y * 0.5f, 0f));
        }
    }
}
