/*
 * Runs the player's replicator-building ability over a fixed set of combine, repair and turret
 * replicators. Inject injects each replicator and hooks build-input events. It also subscribes to
 * unlock events, which copy unlocked replicators into AvailibleReplicators. Build input opens the
 * construction window only when CanBuild holds. The window then calls BuildReplicator, which
 * spends wallet resources, builds at the current branch entrance and records that spot. Tick and
 * the dependency setters forward to the replicators.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Windows.Core;
using Zenject;

public class ReplicatorsAbility : IPlayerAbility, IDisposable, IDependenceOnSpider, IDependenceOnWorld, IDependenceOnBoss, IDependenceOnFoe, ITickable
{
	[Inject] private PlayerWalletEntity Wallet;

	private InjectedCreatingPrefabsFactory Factory;
	private ReplicatorAbilityDescription Description;
	private SpiderEntity Spider;
	private WorldEntity World;

	public bool IsLocked { get; set; }

	private readonly ReplicatorEntity[] Replicators = new ReplicatorEntity[]
	{
		new CombineReplicatorEntity(),
		new RepairReplicatorEntity(),
		new TurretReplicatorEntity()
	};

	public List<ReplicatorEntity> AvailibleReplicators { get; private set; }

	/// <summary>
	/// Building requires an immobilized spider, no replicator already recorded at this branch's
	/// entrance, and at least one available replicator.
	/// </summary>
	private bool CanBuild => Spider.CurrentStatus == SpiderEntity.SpiderStatus.Immobilized
		&& !ReplicatorPositions.Contains(World.CurrentBranch.EnterPosition)
		&& AvailibleReplicators.Count > 0;

	private IConstructionInput Input;
	private bool IsWindowOpened;

	/// <summary>
	/// Holds entrance positions where something was built, so a second build at the same entrance
	/// is blocked.
	/// </summary>
	private List<Vector2> ReplicatorPositions = new List<Vector2>();

	void IDisposable.Dispose()
	{
		if (Input != null)
		{
			Input.OnBuild -= ShowBuildUI;
			Input.OnBuildClose -= HideBuildUI;
		}

		// Handlers are removed only from descriptions still locked. This must run before the reset
		// below, because the check reads IsUnlocked.
		for (int i = 0; i < Replicators.Length; i++)
			if (!Replicators[i].ReplicatorDescription.IsUnlocked)
				Replicators[i].ReplicatorDescription.OnUnlock -= TryUnlockReplicator;
		for (int i = 0; i < Replicators.Length; i++)
			Replicators[i].ReplicatorDescription.IsUnlocked = false;
	}

	[Inject]
	public void Inject(InjectedCreatingPrefabsFactory factory, ReplicatorAbilityDescription description, IConstructionInput input)
	{
		Input = input;
		Description = description;
		Factory = factory;

		for (int i = 0; i < Replicators.Length; i++)
			Factory.Inject(Replicators[i]);

		Input.OnBuild += ShowBuildUI;
		Input.OnBuildClose += HideBuildUI;

		// Tick, CanBuild and BuildReplicator all read this list, so they depend on Inject having
		// run.
		AvailibleReplicators = new List<ReplicatorEntity>();
		for (int i = 0; i < Replicators.Length; i++)
			Replicators[i].ReplicatorDescription.OnUnlock += TryUnlockReplicator;
	}

	private void TryUnlockReplicator()
	{
		// Every unlock event rescans all replicators. The Contains check keeps repeated events
		// from adding duplicates.
		for (int i = 0; i < Replicators.Length; i++)
			if (Replicators[i].IsUnlocked && !AvailibleReplicators.Contains(Replicators[i]))
				AvailibleReplicators.Add(Replicators[i]);
	}

	private void ShowBuildUI()
	{
		// IsWindowOpened stops a second open while the window is already showing.
		if (!CanBuild || IsWindowOpened || IsLocked)
			return;

		IsWindowOpened = true;

		WindowsAggregator.SetWindow(Description.ConstructionWindow.ID, false);
		// OnWindowClosed filters by window ID and removes itself, so this subscription lasts one
		// opening.
		WindowsAggregator.OnCloseWindow += OnWindowClosed;
	}

	private void HideBuildUI()
	{
		if (IsWindowOpened)
			WindowsAggregator.CloseWindow(Description.ConstructionWindow.ID);
	}

	private void OnWindowClosed(string windowId)
	{
		if (Description.ConstructionWindow.ID == windowId)
		{
			IsWindowOpened = false;
			WindowsAggregator.OnCloseWindow -= OnWindowClosed;
		}
	}

	public void BuildReplicator(ReplicatorDescription description)
	{
		for (int i = 0; i < AvailibleReplicators.Count; i++)
			if (AvailibleReplicators[i].ReplicatorDescription == description)
			{
				// At its limit, the method plays a failure button sound and returns without
				// closing the window.
				if (!AvailibleReplicators[i].CanBuildOneMore)
				{
					Log.i("Cant build one more " + description.name);
					AdvancedAudioManager.PlayButtonUI(false);
					return;
				}
                SpendResources(AvailibleReplicators[i]);
				var position = World.CurrentBranch.EnterPosition;
                // The replicator is placed half a unit left of the entrance, but the entrance
                // itself is what gets recorded.
                AvailibleReplicators[i].Build(position - Vector2.right * 0.5f);
				ReplicatorPositions.Add(position);
				AdvancedAudioManager.Play(description.BuildingSound, new(position));
				if (Description.StatReplicator != null)
					SdkController.StatIncrease(Description.StatReplicator);
            }

		// The window closes after a build, and also when no available replicator matched.
		WindowsAggregator.CloseWindow(Description.ConstructionWindow.ID);
	}

	private void SpendResources(ReplicatorEntity replicator)
	{
		for (int i = 0; i < replicator.NextCost.Count; i++)
			Wallet[replicator.NextCost[i].Resource.ResourceTag] -= (int)(replicator.NextCost[i].Value * replicator.ReduceCostModifier);
	}

	void IDependenceOnSpider.SetSpider(SpiderEntity spider)
	{
		Spider = spider;
		for (int i = 0; i < Replicators.Length; i++)
		{
			// Replicators that do not implement the interface give null and are skipped.
			var dependence = Replicators[i] as IDependenceOnSpider;
			if (dependence != null)
				dependence.SetSpider(spider);
		}
	}

	void IDependenceOnWorld.SetWorld(WorldEntity world)
	{
		World = world;
	}

	void ITickable.Tick()
	{
		// Only unlocked, available replicators are ticked.
		for (int i = 0; i < AvailibleReplicators.Count; i++)
			AvailibleReplicators[i].Tick();
	}

	void IDependenceOnBoss.SetBoss(BossEntity boss)
	{
		for (int i = 0; i < Replicators.Length; i++)
		{
			var dependence = Replicators[i] as IDependenceOnBoss;
			if (dependence != null)
				dependence.SetBoss(boss);
		}
	}

	void IDependenceOnFoe.SetFoe(FoeEntity foe)
	{
		for (int i = 0; i < Replicators.Length; i++)
		{
			var dependence = Replicators[i] as IDependenceOnFoe;
			if (dependence != null)
				dependence.SetFoe(foe);
		}
	}
}
