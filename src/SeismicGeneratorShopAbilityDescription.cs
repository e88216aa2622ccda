/*
 * Balance data for the seismic generator: the relic, talent tags for cooldown, radius and damage,
 * and the wave particle and sound.
 */
using UnityEngine;

public class SeismicGeneratorShopAbilityDescription : Balance.BalanceObject
{
    public ShopRelicElement Relic;
    public TalentParameterTag CooldownTag;
    public TalentParameterTag RadiusTag;
    public TalentParameterTag Damage;
    public ParticleSystem Wave;
    public AudioClipContext WaveSound;
}
