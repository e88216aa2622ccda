/*
 * Balance data for the energy link: its relic, the tags naming its distance, speed and force
 * values, its link prefab and its sound.
 */
using Balance;
using UnityEngine;

public class EnergyConnectionDescription : BalanceObject
{
    public ShopRelicElement Relic;
    public TalentParameterTag DistanceTag;
    public TalentParameterTag SpeedTag;
    public TalentParameterTag ForceTag;
    public LinkView LinkPrefab;
    public AudioClipContext IdleAudioClip;
}
