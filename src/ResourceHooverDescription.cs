/*
 * Asset settings for the vacuum ability: UI prefab, relic, talent tags, a power curve, base power,
 * angle, a distance range and storage size.
 */
using UnityEngine;

public class ResourceHooverDescription : AbilityDescription
{
	[Space]
	public ResourceHooverUI PrefabUI;
	[Space]
	public ShopRelicElement VacuumRelic;
    public TalentParameterTag ForceTag;
	public TalentParameterTag DistanceTag;
	public TalentParameterTag AngleTag;
    public TalentParameterTag StorageTag;

    [Space]
    public AnimationCurve VacuumPowerCurve;
	public float VacuumPower = 5;
	public float Angle = 20;
    public Vector2 Distance = new Vector2(1, 5);
	public int StorageSize = 10;

}
