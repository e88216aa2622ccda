/*
 * Balance data for the shock wave: the relic that supplies the Id, a trigger prefab that must
 * carry a ParticleSystem, talent tags, a damage curve sampled over normalized lifetime, the sound,
 * and the collision layer mask.
 */
using Physics;
using UnityEngine;

public class ShockWaveAbilityDescription : Balance.BalanceObject
{
    public ShopRelicElement Relic;
    public CollisionTriggerBase ShockViewPrefab;

    public string Id => Relic.Id;

    public TalentParameterTag CooldownTag;
    public TalentParameterTag StunTimeTag;
    public TalentParameterTag LifeTimeTag;
    public TalentParameterTag MinimalDamageTag;
    public TalentParameterTag MaximalDamageTag;

    public AnimationCurve DamageCurve;
    public AudioClipContext WaveAudio;
    public LayerMask Layer;
}
