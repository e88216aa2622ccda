/*
 * Start turns the fade sprite on, and Show turns it off again and logs whether the renderer is
 * still enabled.
 */
using UnityEngine;

public class FadeRoomBackground : MonoBehaviour
{
    [SerializeField] private SpriteRenderer FadeSprite;

    private void Start()
    {
        FadeSprite.enabled = true;
    }

    public void Show()
    {
        FadeSprite.enabled = false;
        Debug.Log("FadeRoomBackground is " + FadeSprite.enabled);
    }
}
