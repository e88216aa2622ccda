/*
 * On enable, the window passes itself to the player entity's Unsubscribe call.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DeathScreenWindow : MonoBehaviour
{
    [SerializeField]
    private Button ExitButton;
    [Inject]
    private PlayerEntity Player;
    [Inject]
    private TimeEntity TimeEntity;

    private void OnEnable()
    {
        Player.Unsubscribe(this);
    }
}
