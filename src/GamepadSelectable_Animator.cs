/*
 * A button selectable that plays a named Animator state on selection and deselection and also
 * raises a UnityEvent on confirm.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
public class GamepadSelectable_Animator : GamepadSelectable_Button
{
    private Animator anim;
    [SerializeField]
    private string selectAnimation;
    [SerializeField]
    private string deselectAnimation;
    [SerializeField]
    protected UnityEvent confirmEvent;

    protected override void Awake()
    {
        base.Awake();
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Start runs as a coroutine: after 0.05 s of scaled time it reapplies the selected state,
    /// replaying the select animation for an element that was already selected by then.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.05f);
        if(isSelected)
            SetSelected(true, false);
    }


    public override void SetSelected(bool isSelected, bool selectedViaMouse = false)
    {
        base.SetSelected(isSelected, selectedViaMouse);
        // The isSelected parameter shadows the field, so the animation follows the requested
        // state.
        if(isSelected)
            anim.Play(selectAnimation);
        else
            anim.Play(deselectAnimation);
    }

    public override void Confirm()
    {
        base.Confirm();
        confirmEvent?.Invoke();
    }
}
