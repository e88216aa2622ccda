/*
 * Balance data holding story location descriptions, a Chance limited to 0 to 1, and a
 * CanDoubleInRun flag.
 */
using Balance;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryLocationsHandler : BalanceObject
{
    public List<StoryLocationDescription> Locations = new();
    [Range(0, 1)] public float Chance;
    public bool CanDoubleInRun;
}
