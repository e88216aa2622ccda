/*
 * At Start, puts the collider's object on one of two named layers, chosen by the profile's endgame
 * flag.
 */
using UnityEngine;
using Zenject;

public class EndgameLayerChange : MonoBehaviour
{
    [SerializeField] private Collider2D Collider;
    [SerializeField] private string IsEndgameMaskName;
    [SerializeField] private string IsNotEndgameMaskName;
    
    [Inject] private ProfileEntityContainer Container;

    private void Start()
    {
        string name = Container.ChooseEntity.IsEndGame
            ? IsEndgameMaskName
            : IsNotEndgameMaskName;

        Collider.gameObject.layer = LayerMask.NameToLayer(name);

        // If the collider has a rigidbody, that rigidbody's object gets the same layer too, since
        // it may sit on a different object.
        if (Collider.attachedRigidbody)
        {
            Collider.attachedRigidbody.gameObject.layer = LayerMask.NameToLayer(name);
        }
    }
}
