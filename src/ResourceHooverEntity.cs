/*
 * Implements a player vacuum ability. While the alternative aim input is held, each fixed tick
 * pushes level resources and carried items toward the drill gun's barrel. Items the gun reports as
 * sucked are either attached to the gun as one held item or taken out of the world into a bounded
 * storage list. Inject subscribes to aim input, InjectHero stores the player and hero and then
 * runs Init to hook the DrillGun events, and SetWorld supplies the world that suction and storage
 * read. Unloading hands storage to the ScrapProvider and raises OnStorageChanged for the UI.
 */
using System;
using System.Collections.Generic;
using Zenject;

public class ResourceHooverEntity : IPlayerAbility, IFixedTickable, IDependenceOnPlayer, IDependenceOnWorld, IDisposable
{
	/// <summary>
	/// Both events start with an empty handler, so they can be raised without a null check.
	/// </summary>
	public event Action OnStorageChanged = () => { };
	public event Action OnStorageFilled = () => { };

	private PlayerEntity Player;
	private UnitEntity Hero;
	private WorldEntity World;
    private ScrapProvider Provider;
    private IAimInput AimInput;

    private DrillGun DrillGun;
	/// <summary>
	/// The items carried by these abilities are pulled by Suck alongside level resources.
	/// </summary>
	private List<ICarriedItemsContainer> CarriedItemsContainers;
    private ResourceHooverDescription Description;

    /// <summary>
    /// Set only by OnSuckStart and cleared by OnSuckFinish; SuckItem and Suck do nothing while it
    /// is false.
    /// </summary>
    private bool IsSucking;

	/// <summary>
	/// Only Storage counts against StorageSize; EntitiesStorage also receives the held item's
	/// entity, so it can hold one more entry than Storage.
	/// </summary>
	public List<DraggingResourceDescription> Storage { get; private set; }
	public List<ResourceEntity> EntitiesStorage { get; private set; }
	public ResourceEntity HooverItem { get; private set; }
    public bool IsLocked { get; set; }
    public int StorageTier => Description.VacuumRelic.CurrentTier;
    /// <summary>
    /// The relic bonus is truncated toward zero, e.g. a base of 10 plus a bonus of 2.7 gives 12.
    /// </summary>
    public int StorageSize => Description.StorageSize + (int)Description.VacuumRelic.GetValue(Description.StorageTag);

	[Inject]
	private void Inject(ResourceHooverDescription description, ScrapProvider provider, IAimInput aimInput)
	{
        Description = description;

        AimInput = aimInput;
        AimInput.OnAlternativePush += OnSuckStart;
        AimInput.OnAlternativeRelease += OnSuckFinish;

        Provider = provider;
	}

	/// <summary>
	/// Runs when the player is deinited; it assumes Inject ran, because AimInput is dereferenced
	/// without a check.
	/// </summary>
	public void Dispose()
	{
        AimInput.OnAlternativePush -= OnSuckStart;
        AimInput.OnAlternativeRelease -= OnSuckFinish;

        // DrillGun is set only in Init, so this skips unhooking when the hero was never injected;
        // Unity's bool conversion is also false for a destroyed component.
        if (DrillGun)
        {
            DrillGun.OnItemSuck -= SuckItem;
            DrillGun.OnStartUnloading -= ScrapStorage;
            DrillGun.OnDropHooverItem -= OnDropHooverItem;
            DrillGun.OnResetState -= ResetState;
        }
	}

	private void Init()
	{
        DrillGun = Hero.GetComponent<DrillGun>();
		DrillGun.OnItemSuck += SuckItem;
		DrillGun.OnStartUnloading += ScrapStorage;
        DrillGun.OnDropHooverItem += OnDropHooverItem;
        DrillGun.OnResetState += ResetState;

		// StorageSize is read again on every check, so these initial capacities only size the
		// lists and do not cap them.
		Storage = new List<DraggingResourceDescription>(StorageSize);
		EntitiesStorage = new List<ResourceEntity>(StorageSize);
        CarriedItemsContainers = new List<ICarriedItemsContainer>(2)
        {
			Player.GetAbility<BombAbility>(),
            Player.GetAbility<DocStationAbility>(),
            Player.GetAbility<SeismicGeneratorAbility>()
        };

        // The UI is parented to the hero and then subscribes to this entity's storage events.
        var ui = UnityEngine.Object.Instantiate(Description.PrefabUI);
		Hero.PickUp(ui.transform);
		ui.Init(this);

		// The gun's visual level follows the relic tier.
		DrillGun.SetGunLevel(StorageTier);
	}

    private void ResetState(DrillGun.DrillGunState currentState)
    {
		// Leaving the sucking state ends suction here too, so IsSucking stays in step with the
		// gun.
		if (currentState == DrillGun.DrillGunState.Sucking) OnSuckFinish();
	}

    private void OnDropHooverItem()
    {
        if (HooverItem != null)
        {
            EntitiesStorage.Remove(HooverItem);
            HooverItem = null;
        }
    }

	private void OnSuckStart()
	{
		// Input is ignored while the player's input is unsubscribed or while the gun already holds
		// an item, so at most one item is held at a time.
		if (!Player.IsInputSubscribed) return;
		if (DrillGun.HooverItem != null) return;

		DrillGun.ResetState();
        IsSucking = true;
        DrillGun.StartSucking();
    }

	private void OnSuckFinish()
	{
		// The gun is stopped only if this ability started it, so a release without a matching push
		// leaves the gun alone.
		if (IsSucking) DrillGun.StopSucking();
		IsSucking = false;
	}

	private void SuckItem(UnityEngine.Transform item)
	{
		if (!IsSucking) return;

		// A sucked object whose parent has a HooverItem is jointed to the gun instead of being
		// stored, and suction ends at once.
		if (item.parent && item.parent.TryGetComponent(out HooverItem hooverItem))
		{
			if (!hooverItem.CanPick) 
				return;

			var entity = World.GetResourceAtPosition(item.position);
			DrillGun.HooverItem = hooverItem;
			hooverItem.SetJoint(DrillGun);
			EntitiesStorage.Add(entity);
			HooverItem = entity;
			OnSuckFinish();
			return;
		}

        AddItemToStorage(item.position);
	}

    private void AddItemToStorage(UnityEngine.Vector2 itemPosition)
	{
		// Once full, every further sucked item raises OnStorageFilled and is left in the world,
		// e.g. with StorageSize 12 and 12 stored.
		if (Storage.Count >= StorageSize)
		{
			OnStorageFilled();
			return;
		}

		// The entity is found by position; a null or ignore-hoover entity is left untouched.
		var entity = World.GetResourceAtPosition(itemPosition);
		if (entity != null && !entity.IsIgnoreHoover) 
		{
			Storage.Add(entity.Description);
			EntitiesStorage.Add(entity);
			entity.Dispose();

			// Removing it from LevelResources stops Suck from pushing it again.
			World.LevelResources.Remove(entity);
			OnStorageChanged();
		}
	}

	private void ScrapStorage()
	{
        // The held entity reference is cleared on every unload, whether or not anything is
        // scrapped.
        HooverItem = null;

		if (Storage.Count > 0)
		{
			// The provider is notified before both lists are cleared together.
			Provider.NotifyScrap(Storage);
			Storage.Clear();
			EntitiesStorage.Clear();
			OnStorageChanged();
		}

		// The held item is scrapped only if it is scrappable and an entity is found at its
		// position; otherwise it stays on the gun.
		if (DrillGun.HooverItem != null && DrillGun.HooverItem.IsScrappable)
		{
            var entity = World.GetResourceAtPosition(DrillGun.HooverItem.Position); 
			if (entity != null)
			{
				entity.Dispose();
				World.LevelResources.Remove(entity);

				Provider.NotifyScrap(entity);
				DrillGun.HooverItem = null;
			}
		}
	}

	public void FixedTick ()
	{
		if (!DrillGun.CanSucking) return;
		Suck();
	}

	private void Suck ()
	{
		if (!IsSucking)
			return;

		UnityEngine.Vector2 gunBarrelPosition = DrillGun.GunBarrelPosition;
		float distanceRelic = Description.VacuumRelic.GetValue(Description.DistanceTag);
        // Both radii are squared so they compare directly with sqrMagnitude: x is the inner
        // radius, y the cone radius plus the relic bonus, e.g. Distance (1, 4) with bonus 1 gives
        // (1, 25).
        UnityEngine.Vector2 distance = new UnityEngine.Vector2(Description.Distance.x * Description.Distance.x, (Description.Distance.y + distanceRelic) * (Description.Distance.y + distanceRelic));
		float angle = Description.Angle + Description.VacuumRelic.GetValue(Description.AngleTag);
		float addForcePower = Description.VacuumPower + Description.VacuumRelic.GetValue(Description.ForceTag);

		for (int i = 0; i < World.LevelResources.Count; i++)
		{
			if (World.LevelResources[i].Description.IsIgnoreHoover) continue;
			UnityEngine.Vector2 direction = World.LevelResources[i].Position - gunBarrelPosition;
			float distanceMagnitude = direction.sqrMagnitude;

			// Inside the inner radius, resources get full power regardless of angle.
			if (distanceMagnitude < distance.x)
				World.LevelResources[i].PushOut(gunBarrelPosition, addForcePower);
			else if (UnityEngine.Vector2.Angle(DrillGun.GunDirection, direction) < angle && distanceMagnitude < distance.y)
			{
				// t is the squared distance as a fraction of the squared cone radius, e.g. 12.5 of
				// 25 gives 0.5; if the curve returns 0.4 there, the force is 60% of power.
				float t = distanceMagnitude / distance.y;
				float force = addForcePower * (1f - Description.VacuumPowerCurve.Evaluate(t));
				World.LevelResources[i].PushOut(gunBarrelPosition, force);
			}
		}

		// Carried items get only the cone test, with no inner radius, and pick-locked items are
		// skipped.
		for (int i = 0; i < CarriedItemsContainers.Count; i++)
			for (int j = 0; j < CarriedItemsContainers[i].CarriedItems.Count; j++)
			{
				UnityEngine.Vector2 direction = CarriedItemsContainers[i].CarriedItems[j].Position - gunBarrelPosition;
				float distanceMagnitude = direction.sqrMagnitude;

				if (!CarriedItemsContainers[i].CarriedItems[j].PickLocked &&
					UnityEngine.Vector2.Angle(DrillGun.GunDirection, direction) < angle &&
					distanceMagnitude < distance.y)
				{
					float t = distanceMagnitude / distance.y;
					float force = addForcePower * (1f - Description.VacuumPowerCurve.Evaluate(t));
					CarriedItemsContainers[i].CarriedItems[j].PushOut(gunBarrelPosition, force);
				}
			}
	}

	void IDependenceOnPlayer.InjectHero(PlayerEntity player, IUnitEntity hero)
	{
		Player = player;
		// Init needs Player and Hero, so they are stored before it runs.
		Hero = (UnitEntity)hero;
		Init();
	}

	void IDependenceOnWorld.SetWorld(WorldEntity world) => World = world;
}
