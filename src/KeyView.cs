/*
 * Picks up a relic on interaction. A relic is reported to the scrap provider and OnPickup is
 * raised; any other resource only logs an error. The object is destroyed in both cases, and Init
 * must set the resource first.
 */
using System;
using UnityEngine;
using Zenject;


public class KeyView : InteractionTriggerView
{
	/// <summary>
	/// Starting with an empty handler lets Invoke run with no null check.
	/// </summary>
	public event Action OnPickup = () => {};
	[Inject] private ScrapProvider Scrap;

    private ResourceEntity Relic;

    public void Init(ResourceEntity relic)
    {
	    Relic = relic;
    }
	
    protected override void OnInteract()
    {
	    if (!Relic.IsRelic)
	    {
		    Log.e("Can pick up relics only!");
	    }
	    else
	    {
		    Scrap.NotifyScrap(Relic);
			OnPickup.Invoke();
	    }
	    
	    Destroy(gameObject);
    }
}
