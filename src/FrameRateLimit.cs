/*
 * Caps the frame rate while enabled; disabling restores Unity's platform default rate (-1).
 */
using UnityEngine;

public class FrameRateLimit : MonoBehaviour
{
    [SerializeField]
    int FrameQuantity;

    private void OnEnable()
    {
        Application.targetFrameRate = FrameQuantity;
    }

    private void OnDisable()
    {
        Application.targetFrameRate = -1;
    }
}
