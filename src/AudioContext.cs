/*
 * Says where a sound plays: a 2D position, whether it is spatialized, and an optional Transform
 * that makes the manager attach a dedicated channel to it.
 */
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

public struct AudioContext
{
    //Параметры 3D звука
    public Transform Transform;
    public Vector2 Position;
    public bool Is3D;

    public AudioContext(Vector2 position, bool useSpatial = false, Transform transform = null)
    {
        Transform = transform;
        Position = position;
        Is3D = useSpatial;
    }
}
