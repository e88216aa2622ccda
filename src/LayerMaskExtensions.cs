using UnityEngine;

/// <summary>
/// Membership tests of a layer in a mask.
/// </summary>
public static class LayerMaskExtensions
{
    public static bool Contains(this LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    public static bool Contains(this LayerMask mask, Collider2D collider)
    {
        return mask.Contains(collider.gameObject.layer);
    }
}
