/*
 * Balance data for the dungeon scanner: the relic element, the resource descriptions to check, the
 * result view prefab and a window lifetime. The indexer looks up the localized size string for a
 * dungeon size and returns null when no entry matches.
 */
using Balance;
using System.Linq;
using UnityEngine;

public class DungeonScannerAbilityDescription : Balance.BalanceObject
{
    public ShopRelicElement Element;
    public DraggingResourceDescription[] SuchResources;
    public ScannerResultView ViewPrefab;
    public float WindowLifeTime = 10;
    [SerializeField] private LocDungeon[] Locs;
    
    public I2.Loc.LocalizedString this[DungeonSize size] 
        => Locs.FirstOrDefault(x => x.Size == size)?.String;
    
    [System.Serializable]
    private class LocDungeon
    {
        public DungeonSize Size;
        public I2.Loc.LocalizedString String;
    }
    /// <summary>
    /// Unity calls Reset when the component is reset in the editor; it fills SuchResources with
    /// every loaded DraggingResourceDescription.
    /// </summary>
    private void Reset()
    {
        SuchResources = Resources.FindObjectsOfTypeAll<DraggingResourceDescription>();
    }
}
