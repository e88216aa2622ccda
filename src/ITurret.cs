/*
 * Base for turrets placed on a ring around their parent that fire outward and carry talent
 * parameters. Init stores the description, creates the parameter list and places the turret at
 * angle zero, so it must run before SetParameters or Tick. Tick drives the reload sound and
 * subclass logic, but is skipped while a Show or Hide animation runs. Those methods set a flag and
 * yield each frame until the animator exit callback for a Show- or Hide-tagged state clears it.
 * Parameters are summed or compounded through the helper methods.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public abstract class ITurret : MonoBehaviour, IParamsProvider, IAttackProvider, IStateMachineExitReceiver, IDisposable
{
    protected const string HideAnimationTag = "Hide";
    protected const string ShowAnimationTag = "Show";
    protected const string HideAnimationTrigger = "OnHide";
    protected const string ShowAnimationTrigger = "OnShow";

    protected const float AngleOffset = 180f;

    [SerializeField] protected Transform InsideMaskTurret;
    [SerializeField] protected Transform ShootPoint;
    [SerializeField] protected string FireKey = "Fire";
    [SerializeField] protected Animator Animator;

    protected bool IsAttacking;
    protected float LastAttackTime;
    protected List<ParamData> ParamsData;

    protected bool IsReloading;

    private bool HideAnimationProcess;

    public Vector2 AttackDirection => -transform.right;
    public Vector2 AttackPoint => ShootPoint.position;

    public virtual float MovingSpeed => Description.MovingSpeed;

    public virtual bool CanSwitch => true;

    /// <summary>
    /// True once more than AttackCooldown seconds have passed since LastAttackTime. Example: a last
    /// attack at 10 with cooldown 2 allows attacking after 12.
    /// </summary>
    protected virtual bool CanAttack => Time.timeSinceLevelLoad - (LastAttackTime + Description.AttackCooldown) > 0;

    public TurretDescription Description { get; protected set; }

    public virtual void Init(TurretDescription description)
    {
        Description = description;
        ParamsData = new List<ParamData>();
        UpdatePosition(0f);
    }

    public void Dispose()
    {
        Description.IsUnlocked = false;
    }

    /// <summary>
    /// Angle 0 gives radians of pi and local position (-Radius, 0) with no rotation. Angle 90 gives
    /// (0, Radius) and a -90 rotation. In both cases -transform.right points away from the centre,
    /// so AttackDirection faces outward.
    /// </summary>
    public virtual void UpdatePosition(float angle = 0f)
    {
        var radians = (angle + AngleOffset) * Mathf.Deg2Rad;
        var position = new Vector2(Mathf.Cos(radians), -Mathf.Sin(radians));
        transform.localPosition = position * Description.Radius;
        transform.localRotation = Quaternion.Euler(0, 0, -angle);
    }

    /// <summary>
    /// Shifts the inner masked transform along x by whole units, separately from the ring
    /// placement.
    /// </summary>
    public virtual void UpdatePosition(int direction)
    {
        var position = InsideMaskTurret.localPosition;
        position.x += direction;
        InsideMaskTurret.localPosition = position;
    }

    public void SetActive(bool isActive)
    {
        // Clearing the fire trigger keeps a queued shot animation from playing when the turret is
        // next enabled.
        Animator.ResetTrigger(FireKey);
        gameObject.SetActive(isActive);
    }

    public virtual void ShootStart()
    {
        IsAttacking = true;
    }

    public virtual void ShootFinish()
    {
        IsAttacking = false;
    }

    public virtual void CleanUp()
    {
        IsAttacking = false;
    }
    
    public virtual void ForceCleanUp()
    {
        CleanUp();
    }

    public virtual void Tick()
    {
        if (HideAnimationProcess)
        {
            return;
        }

        CheckPlayReload();

        TickInternal();
    }

    /// <summary>
    /// Starts the reload sound so that it ends with the cooldown. Example: last attack 10, cooldown
    /// 2 and a 0.5 second clip play the sound after 11.5. IsReloading resets after 12 once
    /// CanAttack is true, so the sound plays once per cooldown.
    /// </summary>
    protected virtual void CheckPlayReload()
    {
        if (!CanAttack && Description.ReloadSound.Clip && !IsReloading)
        {
            if (Time.timeSinceLevelLoad - (LastAttackTime + Description.AttackCooldown - Description.ReloadSound.Clip.length) > 0)
            {
                IsReloading = true;
                AdvancedAudioManager.Play(Description.ReloadSound);
                return;
            }
        }
        
        if (IsReloading && CanAttack)
        {
            IsReloading = false;
        }
    }
    
    protected virtual void TickInternal()
    {
        
    }

    protected virtual void OnTurretShow()
    {
        
    }

    protected virtual void OnTurretHide()
    {
        
    }

    protected virtual void OnParametersChanged()
    {
        
    }

    public async Task Show()
    {
        // Shares the flag with Hide; OnAnimatorExitState clears it for either tag.
        Animator.SetTrigger(ShowAnimationTrigger);
        HideAnimationProcess = true;
        // Polls once per yield. If the tagged state never exits, this task never completes and
        // Tick stays blocked.
        while (HideAnimationProcess)
        {
            await Task.Yield();
        }
        OnTurretShow();
    }

    public async Task Hide()
    {
        Animator.SetTrigger(HideAnimationTrigger);
        HideAnimationProcess = true;
        while (HideAnimationProcess)
        {
            await Task.Yield();
        }
        OnTurretHide();
        CleanUp();
    }

    public void SetParameters(List<ParamData> paramsData)
    {
        // Appends rather than replaces, so repeated calls stack entries for the same tag.
        ParamsData.AddRange(paramsData);
        OnParametersChanged();
    }

    /// <summary>
    /// Sums the raw values of every entry with the tag; a null tag yields 0.
    /// </summary>
    public float AccumulateParameter(TalentParameterTag parameter)
    {
        if (parameter == null)
        {
            return 0;
        }
        
        float result = 0;
        for (int i = 0; i < ParamsData.Count; i++)
        {
            if (ParamsData[i].Parameter == parameter)
            {
                result += ParamsData[i].Value;
            }
        }

        return result;
    }
    
    public float ApplyParameter(TalentParameterTag parameter, float value)
    {
        if (parameter == null)
        {
            return value;
        }
        
        for (int i = 0; i < ParamsData.Count; i++)
        {
            if (ParamsData[i].Parameter == parameter)
            {
                // Each matching entry multiplies the running value, so effects compound: 10 with
                // 0.2 and 0.5 gives 12, then 18. A negative entry reduces the value.
                value += value * ParamsData[i].Value;
            }
        }

        return value;
    }

    public bool HasParameter(TalentParameterTag parameter)
    {
        for (int i = 0; i < ParamsData.Count; i++)
        {
            if (ParamsData[i].Parameter == parameter)
            {
                return true;
            }
        }

        return false;
    }
    
    public virtual float GetDamage(Vector2 damageSpread, TalentParameterTag tag)
    {
        // The float overload of Random.Range includes both ends. The roll is then scaled by the
        // tag's parameters.
        var baseDamage = UnityEngine.Random.Range(damageSpread.x, damageSpread.y);
        return ApplyParameter(tag, baseDamage);
    }
    
    protected void FireShowing()
    {
        Animator.SetTrigger(FireKey);
        AdvancedAudioManager.Play(Description.AttackSound, new AudioContext(transform.position, true, null), true, null);
    }

    void IStateMachineExitReceiver.OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        // Only this turret's own animator can end the show or hide wait.
        if (animator == Animator)
        {
            if (state.IsTag(HideAnimationTag) || state.IsTag(ShowAnimationTag))
            {
                HideAnimationProcess = false;
            }
        }
    }
}
