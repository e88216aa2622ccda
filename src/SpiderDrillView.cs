/*
 * Shows the drill ray as a sprite stretched along x, with a small state machine kept in step with
 * an Fx animator. Enable sets a trigger and waits until the enable-tagged state exits. ResetRay
 * shrinks the ray and triggers the disable animation, and that state's exit hides the body.
 */
using System;
using UnityEngine;

public class SpiderDrillView : MonoBehaviour, IStateMachineExitReceiver
{
    [SerializeField] private Animator Fx;
    [SerializeField] private SpriteRenderer BodyView;

    [SerializeField] private string TriggerEnable;
    [SerializeField] private string TagEnable;
    [SerializeField] private string TriggerDisable;
    [SerializeField] private string TagDisable;
    [SerializeField] private Sprite DrillRaySprite;
    private State CurrentState;
    
    private void Start()
    {
        CurrentState = State.Disabled;
        BodyView.gameObject.SetActive(false);

    }

    public async System.Threading.Tasks.Task Enable()
    {
        // Calls made while enabling, enabled or disabling return at once.
        if (CurrentState != State.Disabled)
        {
            return;
        }
        Fx.SetTrigger(TriggerEnable);
        CurrentState = State.Enabling;
        BodyView.gameObject.SetActive(true);
        // Polls once per frame; only OnAnimatorExitState moves the state out of Enabling.
        while (CurrentState == State.Enabling)
        {
            await System.Threading.Tasks.Task.Yield();
        }

        BodyView.sprite = DrillRaySprite;


    }

    public void SetDirection(Vector3Int direction)
    {


    }

    public void SetSize(float size)
    {
        BodyView.sprite = DrillRaySprite; 
        BodyView.size = new Vector2(size, BodyView.size.y);
    }

    public async void ResetRay(float time, bool isSilent = false)
    {
        CurrentState = State.Disabling;
        if (!isSilent)
        {
            // Each shrink step takes time divided by the current width, e.g. 2 s at width 4 gives
            // 0.5 s per step over sizes 4, 3, 2, 1.
            var sleepTime = TimeSpan.FromSeconds(time / BodyView.size.x);
            
            var size = (int)BodyView.size.x;
            while (size > 0)
            {
                SetSize(size);
                size--;
                await System.Threading.Tasks.Task.Delay(sleepTime);
            }

            Fx.SetTrigger(TriggerDisable);
        }
        else
        {
            // Silent mode skips the animation and hides the body at once.
            BodyView.gameObject.SetActive(false);
            CurrentState = State.Disabled;
        }

    }

    public void OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        if (state.IsTag(TagEnable))
        {
            CurrentState = State.Enabled;
        }
        else if (state.IsTag(TagDisable))
        {
            BodyView.gameObject.SetActive(false);
            CurrentState = State.Disabled;
        }
    }

    private enum State
    {
        Disabled, 
        Disabling,
        Enabling,
        Enabled,
    }
}
