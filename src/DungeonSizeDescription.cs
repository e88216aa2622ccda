/*
 * Serialized minimum sizes per DungeonSize, turned into the SizeSwitch lookup in OnEnable;
 * SizeSwitch is null before then, and a repeated size type makes ToDictionary throw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonSizeDescription : Balance.BalanceObject
{
    [SerializeField]
    private DungeonMinSize[] Sizes;

    public IDictionary<DungeonSize, Vector2> SizeSwitch { get; private set; }

    private void OnEnable()
    {
        SizeSwitch = Sizes.ToDictionary(minSize => minSize.SizeType, minSize => minSize.MinSize); ;
    }

    [System.Serializable]
    private class DungeonMinSize
    {
        public Vector2 MinSize;
        public DungeonSize SizeType;
    }
}
