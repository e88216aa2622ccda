/*
 * Builds and shows a panel of replicator choices around the spider. On enable it calls Show for
 * each replicator the player's ReplicatorsAbility currently offers. Show creates one ReplicatorUI
 * card per description and refreshes that card's cost and count. UpdatePositions then lays the
 * cards out around the spider's canvas point, and time is paused. Disabling the panel resumes
 * time. A click on a card is forwarded to ReplicatorsAbility.BuildReplicator.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class ConstructionsUI : MonoBehaviour
{
	/// <summary>
	/// Only sizes the dictionary's initial capacity; more entries still fit.
	/// </summary>
	private const int ReplicatorCount = 3;

	[SerializeField] private Canvas Canvas;
	[SerializeField] private GameObject Panel;
	[SerializeField] private ReplicatorUI PrefabUI;
	[SerializeField] private ReplicatorPosition[] ReplicatorPositions;
    [Inject] private SpiderEntity Spider;
    [Inject] private TimeEntity Time;
    [Inject] private InjectedCreatingPrefabsFactory Factory;

	private PlayerEntity Player;

	public bool IsShowed => Panel.activeSelf;

	private Dictionary<ReplicatorDescription, ReplicatorUI> ReplicatorsUI;

	private RectTransform CanvasRect;

	private ReplicatorsAbility ReplicatorsAbility;

	private void Awake()
	{
        ReplicatorsUI = new Dictionary<ReplicatorDescription, ReplicatorUI>(ReplicatorCount);
        Canvas.SetCameraToMain();
        CanvasRect = Canvas.GetComponent<RectTransform>();
	}

	[Inject]
	private void Inject(PlayerEntity player)
	{
		Player = player;
		// OnEnable reads this ability's list, so injection must happen before the panel is first
		// enabled.
		ReplicatorsAbility = Player.GetAbility<ReplicatorsAbility>();
	}

	private void OnEnable()
	{
		for (int i = 0; i < ReplicatorsAbility.AvailibleReplicators.Count; i++)
			Show(ReplicatorsAbility.AvailibleReplicators[i]);

		UpdatePositions();
        // Pause here and Play in OnDisable both pass this component, pairing the pause with its
        // resume.
        Time.Pause(this);
	}

    private void OnDisable()
    {
        Time.Play(this);
    }

    public void UpdatePositions()
	{
		var spiderPosition = Canvas.GetCanvasPositionFromWorld(CanvasRect, Spider.Position);
		var i = 0;
		foreach (var pair in ReplicatorsUI)
		{
			// The offset table is chosen by card count: with two cards, ReplicatorPositions[1]
			// supplies Offset[0] and Offset[1], assigned in dictionary enumeration order.
			var offset = ReplicatorPositions[ReplicatorsUI.Count - 1].Offset[i++];
			pair.Value.SetPosition(spiderPosition, offset);
		}
	}

    public void Show(ReplicatorEntity entity)
    {
        // Showing any card also reveals the panel if it is hidden.
        if (!IsShowed) Panel.SetActive(true);

        // Each description gets its card only once; later calls just refresh its cost and
        // quantity.
        if (!ReplicatorsUI.ContainsKey(entity.ReplicatorDescription))
        {
            var ui = Factory.Instantiate(PrefabUI, Panel.transform);
            ui.Init(entity.ReplicatorDescription);
            ui.OnSelect += ConstructionSelected;
            ReplicatorsUI.Add(entity.ReplicatorDescription, ui);
        }
        ReplicatorsUI[entity.ReplicatorDescription].UpdateCost(entity.NextCost, entity.ReduceCostModifier);
        ReplicatorsUI[entity.ReplicatorDescription].UpdateQuantity(entity.ReplicatorLimit, entity.ReplicatorCount);
    }

	private void ConstructionSelected(ReplicatorDescription replicator)
	{
		ReplicatorsAbility.BuildReplicator(replicator);
	}
}
