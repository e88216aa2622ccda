/*
 * Drives the core's key lamps and the boss finale. The first time a collider on the spider layer
 * enters the trigger, the lamps change one by one, each with a sound and a fixed pause: as many
 * lamps as the profile's key count show access, and the rest show denied. With too few keys the
 * boss enters its last phase. With enough, the boss's laser-free last phase runs, and its callback
 * starts the death sequence, which stops time and foes, fades the music, links a laser to the boss
 * eye and kills the boss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Physics;
using UnityEngine;
using Zenject;

public class CoreKeyView : MonoBehaviour
{
    [SerializeField] private SpriteRenderer AccessRenderer;
    [SerializeField] private SpriteRenderer DeniedRenderer;
    [SerializeField] private GameObject KeyObject;
    /// <summary>
    /// Each fade half takes about 1/Speed seconds: with Speed 2, one half lasts 0.5 s and a full
    /// pulse about 1 s.
    /// </summary>
    [SerializeField, Min(0.1f)] private float Speed = 1f;
    [SerializeField] private float MinAlpha;

    public void Init()
    {
        AccessRenderer.gameObject.SetActive(false);
        DeniedRenderer.gameObject.SetActive(false);
        KeyObject.SetActive(false);
    }
    
    public void SetAccess(bool isAccess)
    {
        KeyObject.SetActive(isAccess);
        StartCoroutine(FadeRoutine(isAccess ? AccessRenderer : DeniedRenderer));
    }
    
    private IEnumerator FadeRoutine(SpriteRenderer renderer)
    {
        // Only the chosen renderer stays visible, so switching between access and denied hides the
        // other one.
        AccessRenderer.gameObject.SetActive(renderer == AccessRenderer);
        DeniedRenderer.gameObject.SetActive(renderer == DeniedRenderer);

        var color = renderer.color;
        color.a = MinAlpha;
        renderer.color = color;
        
        // Pulses the alpha from MinAlpha up to 1 and back down, repeating while the component is
        // active and enabled. t grows after each yield, so the frame where t reaches 1 is never
        // drawn.
        while (isActiveAndEnabled)
        {
            float t = 0f;
            
            while (t < 1f)
            {
                color.a = Mathf.Lerp(MinAlpha, 1f, t);
                renderer.color = color;
                yield return null;
                t += Time.deltaTime * Speed;
            }
            
            t = 0f;

            while (t < 1f)
            {
                color.a = Mathf.Lerp(1f, MinAlpha, t);
                renderer.color = color;
                yield return null;
                t += Time.deltaTime * Speed;
            }
        }
    }
}

public class CoreView : MonoBehaviour, ICollisionTriggerEnter
{
    [SerializeField] private CoreKeyView[] LampsRendereres;
    [SerializeField] private float TimeBetweenEnabledLamp;
    [SerializeField] private CollisionTriggerBase Trigger;
    [SerializeField] private LinkView LinkView;
    [SerializeField] private GameObject LaserPrediction;
    [SerializeField] private LayerMask SpiderLayerMask;

    [SerializeField] private AudioClipContext LampEnabledSound;
    [SerializeField] private AudioClipContext LaserSoundLoop;
    [SerializeField] private AudioClipContext CorePrepared;

    [SerializeField] private GameObject[] CoreLaserViewDisabled;
    
    [Inject] private ProfileEntityContainer Container;
    [Inject] private BossEntity Boss;
    [Inject] private FoeEntity Foe;
    [Inject] private TimeEntity Time;

    /// <summary>
    /// Latches on the first spider entry so the lamp sequence runs at most once per instance.
    /// </summary>
    private bool IsEnabled;

    private void Start()
    {
        LinkView.gameObject.SetActive(false);
        LaserPrediction.SetActive(false);
        
        // With the boss already dead, every lamp shows access at once and the trigger is never
        // registered, so the finale cannot run again.
        if (Container.ChooseEntity.IsBossDeath)
        {
            for (int i = 0; i < LampsRendereres.Length; i++)
            {
                LampsRendereres[i].SetAccess(true);
            }

            return;
        }

        Trigger.SetHandlerEnter(this);
        
        foreach (var lamp in LampsRendereres)
        {
            lamp.Init();
        }
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (!SpiderLayerMask.Contains(collision.gameObject.layer))
        {
            return;
        }

        if (IsEnabled)
        {
            return;
        }

        IsEnabled = true;
        
        for (int i = 0; i < CoreLaserViewDisabled.Length; i++)
        {
            // Laser-disabled visuals show only when keys are short: with 3 lamps and 2 keys they
            // are active, and with 3 keys they are hidden.
            CoreLaserViewDisabled[i].SetActive(Container.ChooseEntity.KeyQuantity < LampsRendereres.Length);
        }

        StartCoroutine(EnabledLampsRoutine());
    }

    private IEnumerator EnabledLampsRoutine()
    {
        var waiting = new WaitForSeconds(TimeBetweenEnabledLamp);
        
        // The loop stops at the lamp count, so extra keys are ignored. With 4 lamps and 2 keys,
        // lamps 0 and 1 show access, then lamps 2 and 3 show denied, and four pauses are waited in
        // total.
        for (int i = 0; i < Container.ChooseEntity.KeyQuantity; i++)
        {
            var isSet = i < LampsRendereres.Length; 
            
            if (!isSet)
            {
                break;
            }
            
            AdvancedAudioManager.Play(LampEnabledSound);
            LampsRendereres[i].SetAccess(isSet);
            yield return waiting;
        }

        for (int i = Container.ChooseEntity.KeyQuantity; i < LampsRendereres.Length; i++)
        {
            AdvancedAudioManager.Play(LampEnabledSound);
            LampsRendereres[i].SetAccess(false);
            yield return waiting;
        }
        
        // Uses the same key-versus-lamp test as the disabled visuals above, so the visuals and the
        // chosen boss phase always agree.
        if (Container.ChooseEntity.KeyQuantity<LampsRendereres.Length)
        {
            Boss.LastPhase();
        }
        else
        {
            AdvancedAudioManager.Play(CorePrepared);
            // The callback runs later, at the boss's timing; IsBossDeath is already set by then,
            // so a reloaded scene takes the early-out in Start.
            Boss.LastPhaseWithoutLaser(transform.position, () =>
            {
                LaserPrediction.SetActive(true);
                StartCoroutine(DeathBossRoutine());
            });
            
            Container.ChooseEntity.IsBossDeath = true;
        }
    }

    /// <summary>
    /// Runs in order: reset the day and pause time, force-clear foes and stop spawning, wait 3.1 s,
    /// then fade the music, swap the prediction for the laser link to the boss eye with a looping
    /// sound for 3 s, kill the eye, wait 0.5 s and kill the boss.
    /// </summary>
    private IEnumerator DeathBossRoutine()
    {
        Time.ResetDayProgress();
        Time.PauseProgress(true);
        Foe.CleanUp(isSilent: false, isForce: true);
        Foe.CanSpawning = false;
        yield return new WaitForSeconds(3.1f);

        StartCoroutine(BossThemeFade());
        
        LaserPrediction.SetActive(false);
        
        LinkView.Init(LinkView.transform, Boss.EyeTransform);

        // Cancelling this token is what stops the looping laser sound; it is disposed only after
        // its last use.
        var token = new CancellationTokenSource();
        AdvancedAudioManager.Play(LaserSoundLoop, cancellationTokenSource: token);
        LinkView.gameObject.SetActive(true);

        yield return new WaitForSeconds(3f);
        token.Cancel();
        
        LinkView.gameObject.SetActive(false);
        
        Boss.DeathEye();

        yield return new WaitForSeconds(0.5f);
        
        Boss.DeathBoss(true, 0.07f);

        token.Dispose();
    }

    /// <summary>
    /// Lerps music volume from its current value to 0 over about one second of t. It then stops the
    /// boss theme, pauses the channel and restores the saved volume, so later music plays at the
    /// old level.
    /// </summary>
    private IEnumerator BossThemeFade()
    {
        var startVolumeValue = AdvancedAudioManager.GetVolume(ChannelType.Music, false);
        // The engine class is written out in full because the injected field named Time hides it
        // inside this class.
        for (float t = 0; t < 1f; t += UnityEngine.Time.deltaTime)
        {
            AdvancedAudioManager.ChangeVolume(ChannelType.Music, Mathf.Lerp(startVolumeValue, 0f, t));
            yield return null;
        }
        
        Boss.ForceStopBossTheme();
        AdvancedAudioManager.ChannelPause(ChannelType.Music, true);
        AdvancedAudioManager.ChangeVolume(ChannelType.Music, startVolumeValue);
    }
}
