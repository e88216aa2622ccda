/*
 * On Awake, switches the sibling Canvas to screen-space-camera mode, rendering through
 * Camera.main.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasScreenSpaceCamera : MonoBehaviour
{
    private void Awake()
    {
        var canvas = GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;
    }
}
