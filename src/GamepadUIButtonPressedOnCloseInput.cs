/*
 * Closable menu entry that closes by invoking the onClick of a serialized button.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamepadUIButtonPressedOnCloseInput : MonoBehaviour, IClosableMenu
{
    [SerializeField] private Button pressedOnClose;

    public void Close(){
        pressedOnClose.onClick?.Invoke();
    }

    GameObject IClosableMenu.gameObject => base.gameObject;
}
