/*
 * Displays one replicator card in the construction panel. Init sets the title and icon. UpdateCost
 * fills one wallet slot per cost entry, colours each slot by affordability and records whether
 * everything is affordable. A click raises OnSelect only when that recorded CanBuy is true.
 * SetPosition places the card at an offset from a target point and draws a connecting line.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenject;

[RequireComponent(typeof(RectTransform))]
public class ReplicatorUI : MonoBehaviour, IPointerClickHandler
{
	private const string QuantityFormat = "{0}/{1}";

	[SerializeField] private LocalizedTextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI QuantityText;
	[SerializeField] private Image Icon;
	[SerializeField] private RectTransform Line;

	[SerializeField] private List<PlayerWalletResourceUI> WalletResourceUI;

	[SerializeField] private Color AvailableColor;
	[SerializeField] private Color UnavailableColor;

	public event Action<ReplicatorDescription> OnSelect = delegate { };

	[Inject] private PlayerWalletEntity Wallet;

    private ReplicatorDescription Description;
	private RectTransform RectTransform;

	private bool CanBuy;

	private void Awake()
	{
		RectTransform = GetComponent<RectTransform>();
	}

	public void Init(ReplicatorDescription description)
	{
		Description = description;
		Title.SetId(description.Name.Term);
		Icon.sprite = description.Icon;
	}

	public void UpdateQuantity(int max, int current)
	{
		QuantityText.text = string.Format(QuantityFormat, current, max);
		// White while below the limit; at or above it (for example 3/3), the unavailable colour.
		QuantityText.color = (current < max) ? Color.white : UnavailableColor;
	}

    public void UpdateCost(List<ResouceData> resouceData, float reduceCostModifier)
	{
		// CanBuy starts true and is AND-ed per resource, so an empty cost list leaves the card
		// buyable.
		CanBuy = true;

		int i = 0;
		for (; i < resouceData.Count; i++)
		{
			// Assumes WalletResourceUI has at least as many slots as there are cost entries.
			WalletResourceUI[i].gameObject.SetActive(true);
			WalletResourceUI[i].SetIcon(resouceData[i].Resource.WalletResourceSprite);
			// The scaled cost is truncated: 10 × 0.75 = 7.5 shows as 7.
			int cost = (int)(resouceData[i].Value * reduceCostModifier);
			WalletResourceUI[i].UpdateAmount(cost);
			bool canAfford = cost <= Wallet[resouceData[i].Resource.ResourceTag];
			WalletResourceUI[i].AmountText.color = canAfford ? AvailableColor : UnavailableColor;
			CanBuy &= canAfford;
            
        }

		// Slots beyond the cost entries are hidden.
		for (int j = i; j < WalletResourceUI.Count; j++)
			WalletResourceUI[j].gameObject.SetActive(false);
	}

	public void SetPosition(Vector2 targetPosition, Vector2 offset)
	{
		RectTransform.anchoredPosition = targetPosition + offset;
		// For offset (100, 0) the line is 100 wide, faces left and is anchored at (-50, 0),
		// halfway back toward the target.
		Line.sizeDelta = new(offset.magnitude, Line.sizeDelta.y);
        Line.right = -offset.normalized;
		Line.anchoredPosition = -offset / 2f;
	}

	public void OnClick()
	{
		if (CanBuy)
            OnSelect(Description);
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		OnClick();
	}
}
