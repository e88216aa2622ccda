/*
 * Keeps the fixed array of profile slots, filled from the save repository when it reports all save
 * data. Every stored profile is written back when the app quits or the active scene changes.
 * Creating or removing a profile changes one slot and raises OnProfilesUpdated with the whole
 * array.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProfileEntityContainer : IDisposable
{
    public const int MaxProfileQuantity = 3;
    public const bool IsSavingOnApplicationQuit = true;
    public const bool IsSavingOnSceneChanged = true;

    public event Action<ProfileEntity[]> OnProfilesUpdated;

    private ProfileEntity.Factory Factory;
    private ProfileEntity[] Profiles;
    private ISaveRepository Saver;

    public ProfileEntity ChooseEntity;

    [Zenject.Inject]
    private ProfileEntityContainer(ProfileEntity.Factory profileFactory, ISaveRepository saver)
    {
        Factory = profileFactory;
        Saver = saver;
        saver.UpdateAllSaveData(UpdateProfiles);
        Application.quitting += OnApplicationQuit;
        SceneManager.activeSceneChanged += OnChangedScene;
    }

    ~ProfileEntityContainer()
    {
        Dispose();
    }
    
    public void Dispose()
    {
        Application.quitting -= OnApplicationQuit;
        SceneManager.activeSceneChanged -= OnChangedScene;
    }
    
    private void OnChangedScene(Scene Arg0, Scene Arg1)
    {
        SaveProfiles();
    }

    private void OnApplicationQuit()
    {
        Application.quitting -= OnApplicationQuit;
        SaveProfiles();
    }

    private void UpdateProfiles(GameSave[] saveData)
    {
        // A fresh array is made on each load. Slot position comes from each saved profile's Id, so
        // Ids must lie in 0 to MaxProfileQuantity-1, and a later save with a repeated Id
        // overwrites the earlier one.
        Profiles = new ProfileEntity[MaxProfileQuantity];

        if (saveData == null || saveData.Length == 0)
        {
            OnProfilesUpdated?.Invoke(Profiles);
            return;
        }
        
        for (int i = 0; i < saveData.Length; i++)
        {
            Profiles[saveData[i].Profile.Id] = saveData[i].Profile;
        }
        
        OnProfilesUpdated?.Invoke(Profiles);
    }

    public ProfileEntity[] GetProfiles()
    {
        return Profiles;
    }

    public void SaveProfiles()
    {
        for (int i = 0; i < Profiles.Length; i++)
        {
            if (Profiles[i] != null)
            {
                // The save key is the id followed by the name, so id 1 and "Player 2" give
                // "1Player 2"; RemoveProfile deletes using the same key.
                Saver.Save(Profiles[i].Id.ToString() + Profiles[i].Name, new GameSave()
                {
                    Profile = Profiles[i],
                });
            }
        }
    }

    public ProfileEntity GetFirstProfile()
    {
        int index = Array.FindIndex(Profiles, profile => { return profile != null; });
        
        if (index < 0) 
            return null;
        
        return Profiles[index];
    }

    public void RemoveProfile(ProfileEntity profileEntity)
    {
        // Matched by reference, so the entity must be stored here. Otherwise FindIndex returns -1
        // and the lookup below throws.
        int index = Array.FindIndex(this.Profiles, entity => { return entity == profileEntity; });
        Saver.Delete(Profiles[index].Id.ToString() + Profiles[index].Name);
        this.Profiles[index] = null;
        OnProfilesUpdated?.Invoke(Profiles);
    }

    public int CreateProfile(string name)
    {
        // Fills the lowest free slot. With all slots taken the index is -1 and the call below
        // throws.
        int index = Array.FindIndex(this.Profiles, entity => { return entity == null; });
        CreateProfile(name, index);
        return index;
    }

    public void CreateProfile(string name, int index)
    {
        Profiles[index] = Factory.Create(name, index);
        OnProfilesUpdated?.Invoke(Profiles);
    }
}
