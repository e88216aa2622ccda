using UnityEngine;

/// <summary>
/// Marks a room grid prefab that room layouts are baked from.
/// </summary>
public class GridPrefab : MonoBehaviour
{
    /// <summary>
    /// Codes of the marker cells in a baked room layout.
    /// </summary>
    public enum Types : byte
    {
        Default = 0,
        Enter = 2,
        Exit = 3
    }
}
