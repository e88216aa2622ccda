/*
 * Balance asset for a purchasable talent, with localization keys, icon, flags, resource cost and
 * parameter entries. SetTalent appends these entries to an ability. ResouceData pairs a resource
 * with an amount, and ParamData pairs a tag with a value. TalentContainer reads that value either
 * as an added amount or as a multiplier fraction, depending on which method reads it.
 */
using System;
using System.Collections.Generic;
using Balance;
using UnityEngine;

public class TalentDescription : BalanceObject
{
    public string NameKey;
    public string DescriptionKey;
    public Sprite Icon;
    
    public bool IsConsumable;
    public bool IsSecret;
    
    public bool IsLocked = true;
    
    public bool NotCanBuyIfSpiderHealthMax;
 
    public List<ResouceData> Cost;
    public List<ParamData> Params;
}

public struct ResouceData
{
    public DraggingResourceDescription Resource;
    public int Value;

    public ResouceData(DraggingResourceDescription resource, int value)
    {
        Resource = resource;
        Value = value;
    }
}
    
[Serializable]
public struct ParamData
{
    public TalentParameterTag Parameter;
    public float Value;

    public ParamData(TalentParameterTag parameter, float value)
    {
        Parameter = parameter;
        Value = value;
    }
}
