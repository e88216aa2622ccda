/*
 * Inspector-set minimum and maximum dungeon size as two-component vectors.
 */
using UnityEngine;

public class DungeonDescription : MonoBehaviour
{
    public Vector2 MinSize;
    public Vector2 MaxSize;
}
