using UnityEngine;

/// <summary>
/// Grappling hook shot by the spider for the downward dash. Disable releases it from the wall
/// before it is pulled back.
/// </summary>
public class HookView : MonoBehaviour
{
    /// <summary>
    /// Objects shown only while the hook holds on to the wall, such as its grip effect.
    /// </summary>
    [SerializeField]
    private GameObject[] HoldingObjects;

    public void Disable()
    {
        for (int i = 0; i < HoldingObjects.Length; i++)
        {
            HoldingObjects[i].SetActive(false);
        }
    }
}
