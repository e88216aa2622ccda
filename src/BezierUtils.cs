using UnityEngine;

/// <summary>
/// Points on Bezier curves.
/// </summary>
public static class BezierUtils
{
    /// <summary>
    /// The point at t (0 at the first control point, 1 at the last) of the curve through the
    /// control points, by repeated linear interpolation. t past 1 extends the curve.
    /// </summary>
    public static Vector3 CalculatePoint(float t, Vector3[] points)
    {
        Vector3[] level = (Vector3[])points.Clone();

        for (int count = level.Length - 1; count > 0; count--)
        {
            for (int i = 0; i < count; i++)
            {
                level[i] = Vector3.LerpUnclamped(level[i], level[i + 1], t);
            }
        }

        return level[0];
    }
}
