using UnityEngine;

/// <summary>
/// Sits on a unit's hit collider and points back to the unit's view, so shots can reach the unit.
/// Without a view set in the prefab, the nearest UnitView above it is used.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class UnitViewCollider : MonoBehaviour
{
    [SerializeField]
    private UnitView View;

    public UnitView Unit => View ? View : View = GetComponentInParent<UnitView>();
}
