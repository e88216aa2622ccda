/*
 * Quits the application when the base button view reports a click.
 */
using UnityEngine;
using Windows.Components;

public class QuitGameButton : AbstractButtonView
{
    protected override void OnButtonClickInternal() {
        Application.Quit();
    }
}
