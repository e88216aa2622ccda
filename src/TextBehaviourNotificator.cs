/*
 * Shows notification messages in a UI Text and clears it by setting the text to empty.
 */
using UnityEngine;

using UnityEngine.UI;



public class TextBehaviourNotificator : MonoBehaviour, INotificator

{

    [SerializeField] private Text NotifyText;



    public void Notify(string message)

    {

        NotifyText.text = message;

    }

    public void CloseNotify()

    {

        NotifyText.text = string.Empty;

    }

}
