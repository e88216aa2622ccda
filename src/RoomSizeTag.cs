using Balance;
using Balance.Editor;
using Sirenix.OdinInspector;
using Sirenix.OdinInspector.Editor;
using UnityEditor;

/// <summary>
/// Balance tag that also carries a room count.
/// </summary>
public class RoomSizeTag : Tag
{
    public int RoomCount;
}
