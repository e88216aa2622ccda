using Balance;
using Balance.Editor;
using Sirenix.OdinInspector;
using Sirenix.OdinInspector.Editor;
using UnityEditor;

/// <summary>
/// Balance tag type with no data of its own.
/// </summary>
public class MobSizeTag : Tag
{
}
