/*
 * Canvas-based window that opens and closes itself, leaving close timing to an optional
 * IWindowAnimation on the same object. OnOpen activates the object and starts the animation.
 * OnClose lets the animation call back before Close deactivates the object and runs the caller's
 * callback. IsOpened makes OnOpen do nothing while the window is already open.
 */
using System;
using Windows.Core.Abstractions;

using UnityEngine;

[RequireComponent(typeof(Canvas))]
[DisallowMultipleComponent]
public class Window : MonoBehaviour
{
    [SerializeField] bool SetCameraOnOpen;
    IWindowAnimation Animation;
	Canvas Canvas;
	

    void Awake()
    {
        Animation = GetComponent<IWindowAnimation>();
		Canvas = GetComponent<Canvas>();
    }

    string Id = string.Empty;
    public string ID
    {
        get { return Id; }
        set
        {
            Id = value;
            // Renames the GameObject; for example, an ID of Shop gives Shop window.
            name = Id + " window";
        }
    }

    public bool IsFocus { get; set; }
    public bool IsOpened { get; private set; }

    public void OnOpen()
    {
        if (IsOpened)
        {
            return;
        }

		if (SetCameraOnOpen)
		{
			Canvas.worldCamera = Camera.main;
		}

		gameObject.SetActive(true);

        // Awake runs only once the object has been active, so the animation may still need
        // fetching here.
        if (Animation == null)
        {
            Animation = GetComponent<IWindowAnimation>();
        }
		Animation?.OnOpen();
        IsOpened = true;
    }

    public void OnClose(Action onCloseCallback)
    {
        // OnClose can run before Awake ever has, so the animation is fetched if it is missing.
        if (Animation == null)
        {
            Animation = GetComponent<IWindowAnimation>();
        }

        if (Animation != null)
        {
            // IsOpened stays true until the animation calls back.
            Animation.OnClose(() =>
            {
                Close(onCloseCallback);
            });
            return;
        }

        Close(onCloseCallback);
    }

    void Close(Action onCloseCallback)
    {
        gameObject.SetActive(false);
        IsOpened = false;
        onCloseCallback.Invoke();
    }
}
