/*
 * Base for abilities that collect talent parameter entries and derive values from them. SetTalent
 * appends a talent's entries and calls OnParametersChanged so the subclass can recompute. Entries
 * with the same tag stack. The subclass must set AbilityDescription before Talents is read.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TalentContainer : ITalentContainer
{
    public List<TalentDescription> Talents => AbilityDescription.Talents;

    protected AbilityDescription AbilityDescription;

    List<ParamData> ParamsData = new List<ParamData>();
    
    public void SetTalent(TalentDescription talent)
    {
        ParamsData.AddRange(talent.Params);
        
        OnParametersChanged();
    }

    protected float AccumulateParameter(TalentParameterTag parameter)
    {
        // A null tag contributes nothing, so an ability without that tag keeps its base value.
        if (parameter == null) return 0;

        var value = 0f;

        for (int i = 0; i < ParamsData.Count; i++)
        {
            if(ParamsData[i].Parameter == parameter) value += ParamsData[i].Value;
        }

        return value;
    }
    
    protected float ApplyParameter(TalentParameterTag parameter, float value)
    {
        if (parameter == null) return value;
        
        for (int i = 0; i < ParamsData.Count; i++)
        {
            // Entries compound on the running value: 10 with entries 0.2 and 0.1 becomes 12, then
            // 13.2.
            if(ParamsData[i].Parameter == parameter) value += value * ParamsData[i].Value;
        }

        return value;
    }
    
    protected bool HasParameter(TalentParameterTag parameter)
    {
        for (int i = 0; i < ParamsData.Count; i++)
            if (ParamsData[i].Parameter == parameter)
                return true;
        
        return false;
    }
    
    protected void SetParameter(TalentParameterTag parameter, float value)
    {
        // Unlike SetTalent, this does not call OnParametersChanged, so derived values stay as they
        // were until the next recompute.
        ParamsData.Add(new ParamData(parameter, value));
    }
    
    protected void RemoveParameter(TalentParameterTag parameter)
    {
        for (int i = 0; i < ParamsData.Count; i++)
            if (ParamsData[i].Parameter == parameter)
                ParamsData.RemoveAt(i--);
    }

    protected abstract void OnParametersChanged();
}
