/*
 * Unsubscribes this component from the player while enabled and subscribes it again when disabled.
 */
using UnityEngine;

public class PlayerSubscribeState : MonoBehaviour
{
    [Zenject.Inject] PlayerEntity Player;

    void OnEnable()
    {
        Player.Unsubscribe(this);
    }

    void OnDisable()
    {
        Player.Subscribe(this);
    }
}
