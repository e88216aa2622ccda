/*
 * Save repository that maps savenames to files under the standalone save directory and caches
 * loaded saves by full path. Save stamps a UTC timestamp and hands the data to the worker. The
 * worker's callbacks fill the cache and raise SavingFinished or SaveLoaded with the name recorded
 * in PathToNameConveter. Readers get saves through GetOrLoad, which hands out the cached object
 * and reloads a fresh one, so a caller never holds the instance the cache keeps. Listing and the
 * latest-save lookup first load each save file found that is not yet cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;
using DataFormat = Sirenix.Serialization.DataFormat;

namespace Saves
{
	public class Saver : ISaveWorkCallback, ISaveRepository {
		public ISavePaths SavePaths { get { return Paths; } }
		public event Action<string> SaveLoaded;
		public event Action<string> SavingStarted;
		public event Action<string, bool> SavingFinished;
		public const string TimestampFormat = "yyyyMMddHHmmssffff";
		/// <summary>
		/// The digits run from the year down to ten-thousandths of a second, so stamps of equal
		/// length sort in time order; GetLastSavename parses them back with the same format.
		/// </summary>
		private string GetTimestamp { get { return System.DateTime.UtcNow.ToString(TimestampFormat); } }
		
		/// <summary>
		/// Keyed by full file path, not savename. A null value marks an entry handed out by
		/// GetSaveCopy whose reload did not succeed.
		/// </summary>
		private Dictionary<string, GameSave> LoadedSaves = new Dictionary<string, GameSave>();
		/// <summary>
		/// Lets path-based worker callbacks report savenames; Save and Load fill it, and it is read
		/// only when an event has subscribers.
		/// </summary>
		private Dictionary<string, string> PathToNameConveter = new Dictionary<string, string>();

		/// <summary>
		/// Zenject builds Saver through this private constructor. Paths and SaveWorker are still
		/// null here, so the standalone implementations are always created.
		/// </summary>
		[Inject]
		private Saver(Balance.FileSettings settings)
		{
			if (Paths == null)
			{
				Paths = new SavePathsStandalone();
			}
			if (SaveWorker == null)
			{
				SaveWorker = new SaveWorkStandalone(this, settings);
			}
		}

		/// <summary>
		/// The directory is created before the write, and the name mapping is stored before the
		/// worker can call back. Timestamp is written onto the caller's own object.
		/// </summary>
		public void Save(string savename, GameSave save) {
			Log.i("Saving of " + savename + " starting...");
			SavingStarted?.Invoke(savename);
			SaveWorker.CreateDirectory(Paths.DirectoryPath());

			string path = Paths.SavePath(savename);
			PathToNameConveter[path] = savename;
			save.Timestamp = GetTimestamp;
			SaveWorker.Save(path, save);
		}

		/// <summary>
		/// The callback runs before this returns, with every value in the cache.
		/// </summary>
		public void UpdateAllSaveData(Action<GameSave[]> callback)
		{
			UpdateAllLoadedSaves();
			callback.Invoke(LoadedSaves.Values.ToArray());
		}
		private void Load(string savename) {
			Log.i("Loading of " + savename + " starting...");

			string path = Paths.SavePath(savename);
			PathToNameConveter[path] = savename;
			SaveWorker.Load(path);
		}

		/// <summary>
		/// On a cache miss, Load fills the cache synchronously with SaveWorkStandalone, then
		/// GetSaveCopy takes that entry and starts one more load. So the first call for "slot1"
		/// reads the file twice.
		/// </summary>
		public GameSave GetOrLoad(string savename) 
		{
			GameSave save = GetSaveCopy(savename);
			if (save == null) 
			{
				Load(savename);
				save = GetSaveCopy(savename);
			}
			return save;
		}

		/// <summary>
		/// Among listed names with a cached save that passes condition (null means no filter),
		/// returns the one with the newest Timestamp. An unparsable stamp becomes DateTime.MinValue
		/// and never wins, because the comparison is strict; ties keep the earlier name. Returns
		/// null if no name qualifies.
		/// </summary>
		public string GetLastSavename(IList<string> savenames, Func<GameSave, bool> condition) {
			UpdateAllLoadedSaves();
			string result = null;
			var lastDiff = DateTime.MinValue;
			if (savenames != null)
			{
				foreach (var savename in savenames)
				{
					var path = Paths.SavePath(savename);
					if (LoadedSaves.ContainsKey(path))
					{
						var save = LoadedSaves[path];
						if (condition == null || condition(save))
						{
							DateTime timestamp;
							try
							{
								timestamp = DateTime.ParseExact(save.Timestamp, TimestampFormat, null);
							}
							catch
							{
								timestamp = DateTime.MinValue;
							}
							
							if (timestamp > lastDiff)
							{
								lastDiff = timestamp;
								result = savename;
							}
						}
					}
				}
			}
			return result;
		}

		public string[] GetSavenames() 
		{
			// SavePath with an empty name returns the directory itself, because Path.Combine
			// ignores an empty second part.
			string path = GetPath("");
			CheckSaves(path);
			return SaveWorker.GetSavesFromDirectory(path);
		}

		public void Delete(string savename) {
			Log.i("Deleting of " + savename + " starting...");
			var path = Paths.SavePath(savename);
			// The cache entry is dropped so later reads go to disk; the PathToNameConveter entry
			// stays.
			if (LoadedSaves.ContainsKey(path))
			{
				LoadedSaves.Remove(path);
			}
			SaveWorker.Delete(path);
		}

		/// <summary>
		/// Forgets only in-memory state; the files on disk stay.
		/// </summary>
		public void Clear() {
			LoadedSaves.Clear();
			PathToNameConveter.Clear();
			Log.i("Saver cleared");
		}

		private string GetPath(string savename) {
			return Paths.SavePath(savename);
		}

		/// <summary>
		/// Take and refresh: the caller gets the cached object, the slot is set to null, then Load
		/// puts a fresh instance there. If that load fails, the slot stays null.
		/// </summary>
		private GameSave GetSaveCopy(string savename) 
		{
			var path = Paths.SavePath(savename);
			Log.i("Try to get save " + savename + " at path " + path);
			if (LoadedSaves.ContainsKey(path))
			{
				var save = LoadedSaves[path];
				LoadedSaves[path] = null;
				Load(savename);
				return save;
			}
			Log.i("Save at " + path + " was not loaded");
			return null;
		}

		/// <summary>
		/// Loads only saves not yet cached. GetOrLoad puts them in the cache as a side effect, and
		/// its return value is only checked for null.
		/// </summary>
		private void UpdateAllLoadedSaves() 
		{
			var path = GetPath("");
			CheckSaves(path);
			string[] savenames = SaveWorker.GetSavesFromDirectory(path);
			
			foreach (var savename in savenames) {
				var savePath = GetPath(savename);
				if (LoadedSaves.ContainsKey(savePath) == false) {
					var save = GetOrLoad(savename);
					if (save != null) {
						Log.i("Save " + savename + " added to LoadedSaves");
					}
					else {
						Log.e("Loading error! save = " + savename);
					}
				}
			}
		}

		/// <summary>
		/// Creates Paths.DirectoryPath(), not savePath; callers pass the directory itself, so the
		/// two are the same.
		/// </summary>
		private void CheckSaves(string savePath) 
		{
			if (!Directory.Exists(savePath)) 
			{
				Log.w("Saves folder aren't exist. Creating new save folder in " + Paths.DirectoryPath() + ".");
				SaveWorker.CreateDirectory(Paths.DirectoryPath());
			}
		}

		/// <summary>
		/// Copies the save to its name plus a local-time ".corrupted_" suffix; the original file
		/// stays in place.
		/// </summary>
		public void SetAsCorrupted(string savename) {
			Log.i("SetAsCorrupted of " + savename + " starting...");
			SaveWorker.Rename(Paths.SavePath(savename), Paths.GetCorruptedPath(savename));
		}

		/// <summary>
		/// A failed save keeps the previous cache entry for this path.
		/// </summary>
		public void OnSaveComplete(string path, bool success, GameSave copy) {
			if (success) {
				if (copy != null) {
					LoadedSaves[path] = copy;
				}
			}
			if (SavingFinished != null)
			{
				var name = PathToNameConveter[path];
				SavingFinished(name, success);
			}
		}

		public void OnLoadComplete(string path, bool success, GameSave data) {
			if (success) {
				if (data != null) {
					LoadedSaves[path] = data;
				}
			}
			if (SaveLoaded != null)
			{
				var name = PathToNameConveter[path];
				SaveLoaded(name);
			}
		}
		
		private SaveWork SaveWorker;
		protected ISavePaths Paths;

		private static Saver CachedInstance;
	}
}
