/*
 * Extends unit data with the player's drill, drag, wallet and resource-hoover descriptions plus an
 * ability list that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerDescription : UnitDescription
{
    public DrillDescription DrillDescription;
    public UnitDragDescription DragDescription;
    public PlayerWalletDescription WalletDescription;
    public ResourceHooverDescription ResourceHoover;
    public List<AbilityDescription> AbilitiesDescriptions = new List<AbilityDescription>();
}
