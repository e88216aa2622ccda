/*
 * An empty subclass of Tag that adds no members.
 */
using Balance;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

public class TalentParameterTag : Tag
{
}
