/*
 * Polls the vacuum relic's tier every frame. When the tier changes, it swaps the back and front
 * sprites to that tier's entry and forces both images to 171 by 171.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HooverGunMenu : MonoBehaviour
{
	[SerializeField] private Image Back;
	[SerializeField] private Image Front;

	[SerializeField] private ShopRelicElement VacuumRelic;
    [SerializeField] private List<SpriteFrontBack> Levels;

	private readonly Vector2 SizeDelta = new Vector2(171,171);

    private int StorageTier => VacuumRelic.CurrentTier;

	/// <summary>
	/// Starts at -1, so the first Update refreshes the view for any non-negative tier.
	/// </summary>
	private int CurrentTier = -1;

    private void Update()
    {
		if (StorageTier != CurrentTier)
		{
			UpdateView(StorageTier);
			CurrentTier = StorageTier;
		}
    }

    private void UpdateView(int level)
	{
		// A tier past the end of Levels keeps the old sprites, but CurrentTier is still updated.
		if (Levels.Count > level)
		{
			Back.sprite = Levels[level].Back;
			Front.sprite = Levels[level].Front;
			if (Back.TryGetComponent<RectTransform>(out var backRect))
				backRect.sizeDelta = SizeDelta;
            if (Front.TryGetComponent<RectTransform>(out var frontRect))
                frontRect.sizeDelta = SizeDelta;
        }
	}
}
