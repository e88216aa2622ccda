/*
 * Holds relic-to-key bindings in three Odin-serialized dictionaries, a relic list and single
 * relics for the scheme and blueprint, plus a SchemeChance that defaults to 0.2.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

public class RelicsSettings : Balance.BalanceObject
{
    [Header("Abilities")]
    [OdinSerialize]
    public Dictionary<DraggingRelicDescription, KeyCode> Abilities;

    [Header("Guns - Use with CTRL")]
    [OdinSerialize]
    public Dictionary<DraggingRelicDescription, KeyCode> Turrets;
    
    [Header("Replicators - Use with CTRL+ALT")]
    [OdinSerialize]
    public Dictionary<DraggingRelicDescription, KeyCode> Replicators;
    
    [Header("Scheme - F9")]
    public List<DraggingRelicDescription> Keys;
    
    [Header("Scheme - F6")]
    public DraggingRelicDescription Scheme;

    [Space]
    public DraggingRelicDescription BluePrint;
    public float SchemeChance = 0.2f;
}
