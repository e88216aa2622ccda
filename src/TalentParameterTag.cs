using Balance;
using Balance.Editor;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using Sirenix.OdinInspector.Editor;
using Sirenix.Serialization;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Balance tag type with no data of its own.
/// </summary>
public class TalentParameterTag : Tag
{
}
