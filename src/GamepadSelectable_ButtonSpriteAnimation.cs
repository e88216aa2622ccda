/*
 * Button selectable that also passes its selected state to a ButtonSpriteAnimationBehaviour among
 * its children, found in Awake including inactive children; when none exists, the call is skipped.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamepadSelectable_ButtonSpriteAnimation : GamepadSelectable_Button
{
    protected ButtonSpriteAnimationBehaviour buttonSpriteAnimation;

    protected override void Awake()
    {
        base.Awake();
        buttonSpriteAnimation = GetComponentInChildren<ButtonSpriteAnimationBehaviour>(true);
    }

    public override void SetSelected(bool isSelected, bool selectedViaMouse = false)
    {
        base.SetSelected(isSelected, selectedViaMouse);
        if(isSelected)
            buttonSpriteAnimation?.SetSelect(true);
        else
            buttonSpriteAnimation?.SetSelect(false);
    }
}
