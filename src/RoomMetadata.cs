using UnityEngine;

/// <summary>
/// One generated room: a copy of its template's layout with the chosen enter and exit.
/// </summary>
public class RoomMetadata
{
    public string GridName;
    public bool IsReflect;
    public byte[,] Blocks;
    public Vector2Int Min;
    public Vector2Int Max;
    public Vector2Int Size;
    public Vector3Int EnterPos;
    public Vector3Int ExitPos;
}
