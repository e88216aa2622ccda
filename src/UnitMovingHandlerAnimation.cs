/*
 * Each frame copies the hero's moving direction into two animator float parameters named in the
 * inspector. PlayerEntity.Init must already have created the hero.
 */
using UnityEngine;
using Zenject;

public class UnitMovingHandlerAnimation : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;

    [SerializeField]
    private string Horizontal = "Horizontal";

    [SerializeField]
    private string Vertical = "Vertical";

    [Inject]
    private PlayerEntity Entity;

    private void Update()
    {
        Animator.SetFloat(Horizontal, Entity.HeroEntity.MovingDirection.x);
        Animator.SetFloat(Vertical, Entity.HeroEntity.MovingDirection.y);
    }
}
