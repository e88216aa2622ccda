/*
 * Abstract storage back end for saves. Each public operation logs, then forwards to a protected
 * Do* method that a subclass implements. Subclasses report finished saves and loads through
 * OnSaveComplete and OnLoadComplete, which log and pass the results on to the callback given at
 * construction. A null callback is allowed, in which case results are only logged.
 */
using System;

namespace Saves
{
	public abstract class SaveWork {
		private ISaveWorkCallback m_Callback;
		public SaveWork(ISaveWorkCallback callback)
		{
			m_Callback = callback;
		}

		public void CreateDirectory(string path) {
			UnityEngine.Debug.Log("Creating directory at " + path);
			DoCreateDirectory(path);
		}

		public void Save(string path, GameSave save) {
			UnityEngine.Debug.Log("Saving to storage. Path " + path);
			DoSave(path, save);
		}

		public void Load(string path) {
			UnityEngine.Debug.Log("Loading from storage. Path " + path);
			DoLoad(path);	
		}

		public void Delete(string path) {
			UnityEngine.Debug.Log("Deleting from storage. Path " + path);
			DoDelete(path);	
		}

		public void Rename(string oldPath, string newPath) {
			UnityEngine.Debug.Log("Renaming.\nOld path " + oldPath + "\nNew path " + newPath);
			DoRename(oldPath, newPath);
		}

		/// <summary>
		/// Returns whatever the back end lists; SaveWorkStandalone returns bare names without the
		/// format suffix.
		/// </summary>
		public string[] GetSavesFromDirectory(string path) {
			UnityEngine.Debug.Log("Get all saves from " + path);
			return DoGetSavesFromDirectory(path);
		}

		/// <summary>
		/// Subclasses may call this frames after Save returned; copy is the instance Saver puts in
		/// its cache.
		/// </summary>
		protected void OnSaveComplete(string path, bool success, GameSave copy) {
			UnityEngine.Debug.Log(String.Format("Saving at {0} completed. Success = {1}", path, success));
			if (m_Callback != null) {
				m_Callback.OnSaveComplete(path, success, copy);
			}
		}

		protected void OnLoadComplete(string path, bool success, GameSave data) {
			UnityEngine.Debug.Log(String.Format("Loading at {0}completed. Success = {1}", path, success));
			if (m_Callback != null) {
				m_Callback.OnLoadComplete(path, success, data);
			}
		}

		protected abstract void DoSave(string path, GameSave data);
		protected abstract void DoLoad(string path);
		protected abstract void DoDelete(string path);
		protected abstract void DoCreateDirectory(string path);
		protected abstract void DoRename(string old_path, string new_path);
		protected abstract string[] DoGetSavesFromDirectory(string path);
	}
}
