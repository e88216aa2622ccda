/*
 * Stores one player profile's saved progress: its name, slot id, dust and key counts, progress
 * flags, and lists of string keys for bought relics, notes, tutorials, found turrets and more.
 * Currency changes raise events that carry the new total. Adding a note or a turret can also
 * advance a platform stat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class ProfileEntity
{
    public string Name;

    public int Id;

    public int DustQuantity;

    public int KeyQuantity;

    /// <summary>
    /// Initialized with no-op handlers, so the events are never null even when nothing has
    /// subscribed.
    /// </summary>
    public event Action<int> OnChangeDustQuantity = (_) => { };
    public event Action<int> OnChangeKeyQuantity = (_) => { };

    public bool IsBossDeath = false;
    public bool IsCoreFind = false;
    public bool IsEndGame = false;

    public List<string> BoughtRelics = new();
    public List<string> LastNoteKeys = new();
    public List<string> StartDungeonNames = new();
    public List<string> Tutorials = new();
    public List<string> LockedGenerationRelics = new();
    public List<string> MetashopDialogsReaded = new();
    public List<string> TurretsFound = new();

    public ProfileEntity(string name, int id)
    {
        Name = name;
        Id = id;
    }

    /// <summary>
    /// Adds count, which may be negative, and raises the new total; for example, 10 dust adjusted
    /// by -3 raises 7.
    /// </summary>
    public void AdjustDust(int count)
    {
        DustQuantity += count;
        OnChangeDustQuantity?.Invoke(DustQuantity);
    }

    public void AdjustKey()
    {
        KeyQuantity++;
        OnChangeKeyQuantity?.Invoke(KeyQuantity);
    }

    public void SaveTutorial(TutorialAsset asset)
    {
        if (!Tutorials.Contains(asset.Id))
            Tutorials.Add(asset.Id);
    }

    public bool HasRelic(DraggingRelicDescription bluePrint)
    {
        return LockedGenerationRelics.Contains(bluePrint.Name);
    }

    public void AddLastNoteKey(string key)
    {
        if (!LastNoteKeys.Contains(key))
        {
            LastNoteKeys.Add(key);
            if(SdkController.AchievementSetting.StatStoryRoom)
                SdkController.StatIncrease(SdkController.AchievementSetting.StatStoryRoom);
        }
    }

    /// <summary>
    /// Once the found list reaches the configured turret count, the stat is raised on every later
    /// call, including repeat calls for a turret already found.
    /// </summary>
    public void SaveTurretFound(TurretDescription turret)
    {
        if (TurretsFound == null)
            TurretsFound = new List<string>();
            
        if(!TurretsFound.Contains(turret.name))
            TurretsFound.Add(turret.name);
        
        if(TurretsFound.Count >= SdkController.AchievementSetting.TurretsCount)
            SdkController.StatIncrease(SdkController.AchievementSetting.StatTurretFound);
    }
    
    public class Factory : Zenject.PlaceholderFactory<string, int, ProfileEntity>
    {
    }
}
