/*
 * Exposes inspector cheat toggles for the shop, tutorial, turrets and relics, and each public
 * Cheat property reads its toggle only through the build-wide CheatsEnable switch.
 */
using UnityEngine;

public class CheatsSettings : Balance.BalanceObject
{
    [Header("Shop")] 
    [SerializeField] private bool FreeForSale;
    [Header("Tutorial")]
    [SerializeField] private bool TurnOffTutorial;
    [Header("Turrets")]
    [SerializeField] private bool UnlockAllTurrets;
    [SerializeField] private bool ShowTurretDamage;
    [Header("Relics")]
    [SerializeField] private bool CanUnlockRelics;
    
    /// <summary>
    /// With CheatsEnable false every Cheat property returns false whatever its toggle says, so
    /// toggles left on in the asset have no effect in such builds.
    /// </summary>
    public bool CheatFreeForSale => ShortAccess.Build.CheatsEnable && FreeForSale;
    public bool CheatTurnOffTutorial => ShortAccess.Build.CheatsEnable && TurnOffTutorial;
    public bool CheatUnlockAllTurrets => ShortAccess.Build.CheatsEnable && UnlockAllTurrets;
    public bool CheatShowTurretDamage => ShortAccess.Build.CheatsEnable && ShowTurretDamage;
    public bool CheatCanUnlockRelics => ShortAccess.Build.CheatsEnable && CanUnlockRelics;
}
