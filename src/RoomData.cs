/*
 * Derives room geometry from an assigned Grid. Size comes from the cell bounds of the first
 * Tilemap under the grid. The entry and exit points come from child transforms with those exact
 * names, rounded to whole cells. Each getter returns zero when no grid is set. The point getters
 * also restyle any EnterExitPointGizmos found on the point, so reading them changes those gizmos.
 */
using Balance;
using System.Linq;
using UnityEngine;

/// <summary>
/// Класс для хранения информации о комнатах в игре
/// </summary>
public class RoomData : BalanceObject
{
    public Grid RoomGrid;

    public Vector3 Size
    {
        get
        {
            // Unity's overloaded bool and equality checks treat a destroyed Grid as missing, so a
            // deleted grid also yields zero here.
            if (!RoomGrid 
                || RoomGrid == null 
                || !RoomGrid)
            {
                return Vector3.zero;
            }

            var tileMap = RoomGrid.GetComponentInChildren<UnityEngine.Tilemaps.Tilemap>();
            var bounds = tileMap.cellBounds;
            // Example: cellBounds min (-2,-1,0) and max (8,5,1) give a size of (10,6,1).
            var size = bounds.max - bounds.min;

            return size;
        }
    }

    public Vector3 EntryPointLocalPosition
    {
        get
        {
            if (!RoomGrid 
                || RoomGrid == null
                || !RoomGrid)
            {
                return Vector3.zero;
            }

            // Only the first transform named exactly EnterPoint is used. If there is none, the
            // result is zero.
            var enter = RoomGrid.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == "EnterPoint");
            var localPos = Vector3.zero;
            if (enter) 
            {
                // Rounds to the nearest cell and then adds half a cell. For example, local (3.4,
                // 2.6) becomes (3.5, 3.5), with z at 0.
                localPos = new Vector3(Mathf.RoundToInt(enter.localPosition.x) + .5f, Mathf.RoundToInt(enter.localPosition.y) + .5f);

                if (enter.TryGetComponent<EnterExitPointGizmos>(out var gizmos))
                {
                    gizmos.Offset = new Vector3(-1f, 1);
                    gizmos.Color = Color.green;
                }
            }

            
            return localPos;
        }
    }

    public Vector3 ExitPointLocalPosition
    {
        get
        {
            if (!RoomGrid 
                || RoomGrid == null
                || !RoomGrid)
            {
                return Vector3.zero;
            }

            var exit = RoomGrid.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == "ExitPoint");
            var localPos = Vector3.zero;
            if (exit)
            {
                // Unlike the entry point, the exit has no half-cell offset. For example, local
                // (3.4, 2.6) becomes (3, 3).
                localPos = new Vector3(Mathf.RoundToInt(exit.localPosition.x), Mathf.RoundToInt(exit.localPosition.y));

                if (exit.TryGetComponent<EnterExitPointGizmos>(out var gizmos))
                {
                    gizmos.Offset = Vector3.zero;
                    gizmos.Color = Color.gray;
                }
            }

            return localPos;
        }
    }
}
