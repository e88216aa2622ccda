/*
 * Lets a DrillGun pick up an object. SetJoint subscribes to the gun's barrel-position event so the
 * object follows the barrel, raises OnPicked and notifies any ResourceView. RemoveJoint
 * unsubscribes and raises OnDropped.
 */
using System;
using UnityEngine;

public class HooverItem : MonoBehaviour
{
	public Vector2 Position => transform.position;
	public bool IsScrappable => CanBeScraped;
	/// <summary>
	/// With no condition set, the item is always pickable.
	/// </summary>
	public bool CanPick => PickCondition == null || PickCondition.Invoke();
    
    [SerializeField] private bool CanBeScraped = true;

    /// <summary>
    /// Empty default handlers let both events be raised without null checks.
    /// </summary>
    public event Action OnPicked = delegate { };
    public event Action OnDropped = delegate { };

    private ResourceView ResourceView;
    private DrillGun DrillGun;
    private Func<bool> PickCondition;


    void Start()
    {
        ResourceView = GetComponent<ResourceView>();
    }


    private void OnDestroy()
    {
        // Detaching on destroy removes this item's handler from the gun's position event.
        if (DrillGun != null)
            RemoveJoint();
    }

    public void SetPickCondition(Func<bool> pickCondition)
    {
        PickCondition = pickCondition;
    }

    public void SetJoint(DrillGun drillGun)
    {
        DrillGun = drillGun;
        DrillGun.OnGunBarrelPositionChanged += UpdatePosition;
        OnPicked();
        if (ResourceView)
            ResourceView.OnPickup();
    }

    public void RemoveJoint()
    {
        // Needs a prior SetJoint, since it dereferences the stored gun.
        DrillGun.OnGunBarrelPositionChanged -= UpdatePosition;
        DrillGun = null;
        OnDropped();
    }

    private void UpdatePosition(Vector2 jointPosition)
    {
        transform.position = jointPosition;
    }
}
