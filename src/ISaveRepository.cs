using System;

/// <summary>
/// Stores game saves under a savename: loads them all, writes one, deletes one.
/// </summary>
public interface ISaveRepository
{
    /// <summary>
    /// Hands every save found in storage to the callback.
    /// </summary>
    void UpdateAllSaveData(Action<GameSave[]> callback);
    void Save(string savename, GameSave save);
    void Delete(string savename);
}
