/*
 * Makes the collider a trigger before the endgame and solid afterwards; the choice is made once,
 * at Start.
 */
using UnityEngine;
using Zenject;

public class EndgameDisableTrigger : MonoBehaviour
{
    [SerializeField] private Collider2D Collider;
    
    [Inject] private ProfileEntityContainer Container;

    private void Start()
    {
        Collider.isTrigger = !Container.ChooseEntity.IsEndGame;
    }
}
