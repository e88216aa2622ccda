/*
 * Toggles a GameObject when a collider on one of the masked layers enters or leaves the assigned
 * trigger: the object is shown on enter and hidden on exit, or the reverse when IsInverse is set.
 */
using Physics;

using Physics.Triggers;



using UnityEngine;



public class ShowObjectOnTrigger : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit

{

    [SerializeField] private LayerMask PlayerMask;

    [SerializeField] private bool IsInverse;

    [SerializeField] private GameObject StateObject;

    [SerializeField] private Trigger Trigger;



    private void Start()

    {

        // Registers this object for both the enter and the exit callbacks of the trigger.
        Trigger.SetHandlerEnter(this);

        Trigger.SetHandlerExit(this);

    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)

    {

        if (PlayerMask.Contains(collision.gameObject.layer))

        {

            StateObject.SetActive(!IsInverse);

        }

    }

    public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)

    {

        if (PlayerMask.Contains(collision.gameObject.layer))

        {

            StateObject.SetActive(IsInverse);

        }

    }

}
