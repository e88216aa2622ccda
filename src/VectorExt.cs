/*
 * Rotates 2D vectors counterclockwise about the origin in degrees or radians; degrees are
 * multiplied by π/180, so Rotate((1,0), 90) gives about (0,1).
 */
using UnityEngine;

public static class VectorExt
{
    private const float DegToRad = 0.017453292f;

    public static Vector2 Rotate(this Vector2 v, float degrees)
    {
        return v.RotateRadians(degrees * DegToRad);
    }

    public static Vector2 RotateRadians(this Vector2 v, float radians)
    {
        float cos = Mathf.Cos(radians);
        float sin = Mathf.Sin(radians);
        return new Vector2(cos * v.x - sin * v.y, sin * v.x + cos * v.y);
    }
}
