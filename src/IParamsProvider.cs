using UnityEngine;

/// <summary>
/// Talent-scaled values for a shot: the attacker's upgrades by parameter tag.
/// </summary>
public interface IParamsProvider
{
    /// <summary>
    /// The sum of the values of every upgrade with this tag.
    /// </summary>
    float AccumulateParameter(TalentParameterTag parameter);

    /// <summary>
    /// The base value raised by every upgrade with this tag.
    /// </summary>
    float ApplyParameter(TalentParameterTag parameter, float value);

    bool HasParameter(TalentParameterTag parameter);

    /// <summary>
    /// A damage rolled within the spread, raised by the upgrades with this tag.
    /// </summary>
    float GetDamage(Vector2 damageSpread, TalentParameterTag tag);
}
