/*
 * Shows how full the hoover's storage is as a bar on a panel, and fires an animator trigger when a
 * sucked item meets a full storage. Init subscribes to the entity's events and picks a frame
 * sprite by storage tier; OnDestroy unsubscribes.
 */
using UnityEngine;

public class ResourceHooverUI : MonoBehaviour
{
	private const string ReachedMaximumTriggerKey = "OnReachedMaximum";

    [SerializeField] private GameObject Panel;
	[SerializeField] private SpriteRenderer ProgresBar;
	[SerializeField] private Vector2 ProgresValue = new Vector2(0.05f, 0.9f);

    [SerializeField] private SpriteRenderer FrontBar;
    [SerializeField] private Sprite[] FrontSprites;

	private ResourceHooverEntity ResourceHoover;

	private Animator AnimatorCached;
	private Animator Animator
	{
		get
		{
			if (!AnimatorCached)
				AnimatorCached = GetComponent<Animator>();
			return AnimatorCached;
		}
	}

	public void Init(ResourceHooverEntity resourceHoover)
	{
		ResourceHoover = resourceHoover;
		ResourceHoover.OnStorageChanged += UpdateProgress;
		ResourceHoover.OnStorageFilled += ReachedMaximum;
        // A tier past the end of the sprite array uses the last sprite, e.g. tier 5 with three
        // sprites uses index 2.
        FrontBar.sprite = FrontSprites.Length > ResourceHoover.StorageTier ? FrontSprites[ResourceHoover.StorageTier] : FrontSprites[FrontSprites.Length - 1];
		UpdateProgress();
	}

	private void OnDestroy()
	{
		if (ResourceHoover != null)
		{
			ResourceHoover.OnStorageChanged -= UpdateProgress;
			ResourceHoover.OnStorageFilled -= ReachedMaximum;
		}
	}

	private void UpdateProgress()
	{
        // The panel is hidden while storage is empty.
        Panel.SetActive(ResourceHoover.Storage.Count > 0);

		Vector2 localScale = ProgresBar.size;
		float range = ProgresValue.y - ProgresValue.x;
		// The fill ratio is mapped onto the ProgresValue range, e.g. 6 of 12 with the default
		// (0.05, 0.9) gives 0.05 + 0.85 × 0.5 = 0.475.
		float progress = (float)ResourceHoover.Storage.Count / ResourceHoover.StorageSize;
		localScale.x = ProgresValue.x + range * progress;
		ProgresBar.size = localScale;
	}

	private void ReachedMaximum()
    {
		Animator.SetTrigger(ReachedMaximumTriggerKey);
	}
}
