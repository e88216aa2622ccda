/*
 * Holds two inspector-assigned sprite arrays, one of border sprites and one of cloud sprites.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    [SerializeField] private Sprite[] BorderSprites;
    [SerializeField] private Sprite[] CloudSprites;

    public void ReGenerate(float startHeight, float endHeight)
    {
        
    }
}
