using UnityEngine;

/// <summary>
/// Marker on the EnterPoint and ExitPoint children of a room grid: where and in which colour the
/// editor draws the point.
/// </summary>
public class EnterExitPointGizmos : MonoBehaviour
{
    public Vector3 Offset;
    public Color Color = Color.white;
}
