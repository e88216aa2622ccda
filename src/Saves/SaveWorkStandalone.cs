/*
 * File-system save back end driven by FileSettings. Each path gets the first File entry's suffix
 * appended, and data is written and read with Odin SerializationUtility in that entry's
 * DataFormat. A save runs as a coroutine that waits while IsSaving is set, then writes either
 * inline or on a background thread polled every frame. It reports through OnSaveComplete with a
 * deserialized copy of the written bytes. Loads, deletes, copies and listings run synchronously on
 * the caller's thread.
 */
using System.Linq;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Balance;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using DataFormat = Sirenix.Serialization.DataFormat;

namespace Saves
{
    public class SaveWorkStandalone : SaveWork {
        /// <summary>
        /// Set on each launch and cleared when that process ends; a later launch overwrites it.
        /// </summary>
        private Coroutine SaveCoroutine;
        /// <summary>
        /// Gate shared by all pending SavingProcess coroutines; only coroutine code on the main
        /// thread reads or writes it, and the worker thread never does.
        /// </summary>
        private bool IsSaving;
        private FileSettings Settings;

        public SaveWorkStandalone(ISaveWorkCallback callback, FileSettings fileSettings) : base(callback)
        {
            this.Settings = fileSettings;
        }

        /// <summary>
        /// Appends the first entry's suffix; with a suffix ".sav", ".../Saves/slot1" becomes
        /// ".../Saves/slot1.sav". Settings.File must not be empty.
        /// </summary>
        private string FilePath(string path)
        {
	        var fileData = Settings.File.FirstOrDefault();
	        return path + fileData.FileFormat;
        }
        /// <summary>
        /// Returns the serialization format from the same first entry, not the suffix string of the
        /// same name. A load only works if the file was written in this format.
        /// </summary>
        private DataFormat FileFormat()
        {
	        var fileData = Settings.File.FirstOrDefault();
	        return fileData.DataFormat;
        }

        protected override void DoSave(string path, GameSave data)
        {
	        // Only one save runs at a time. A request arriving meanwhile waits in SavingProcess
	        // until the running one ends, so no save is dropped.
	        SaveCoroutine = CoroutineHelper.LaunchCoroutineWithCompletion(this.SavingProcess(FilePath(path), FileFormat(), path, data), null, true);
        }

        /// <summary>
        /// Synchronous: the file is read and OnLoadComplete fires before this returns, which
        /// Saver.GetOrLoad relies on to find the save in its cache right after calling Load.
        /// </summary>
        protected override void DoLoad(string path)
        {
	        var filePath = FilePath(path);
	        if (File.Exists(filePath))
	        {
		        var data = File.ReadAllBytes(filePath);
		        // Only deserialization is inside the try; an exception from ReadAllBytes reaches
		        // the caller instead of a failed callback.
		        try
		        {
			        var save = SerializationUtility.DeserializeValue<GameSave>(data, FileFormat());
			        OnLoadComplete(path, true, save);
		        }
		        catch (System.Exception e)
		        {
			        Log.e(string.Format("Can't load file at {0}. Cause {1}", filePath, e));
			        OnLoadComplete(path, false, null);
		        }
	        }
	        else
	        {
		        OnLoadComplete(path, false, null);
	        }
        }

        /// <summary>
        /// A missing file is a no-op, and no callback fires for deletes.
        /// </summary>
        protected override void DoDelete(string path)
        {
	        path = FilePath(path);
	        if (File.Exists(path))
	        {
		        File.Delete(path);
	        }
        }

        protected override void DoRename(string old_path, string new_path)
        {
            // Copies rather than moves, so the source file stays; File.Copy throws if the target
            // exists. The source is the save file as written, with its format suffix.
            File.Copy(FilePath(old_path), new_path);
        }

        /// <summary>
        /// Repeating the call is harmless: an existing directory is only logged.
        /// </summary>
        protected override void DoCreateDirectory(string path)
        {
	        if (!Directory.Exists(path))
	        {
		        Directory.CreateDirectory(path);
		        Log.i("Directory at " + path + " created");
	        }
	        else
	        {
		        Log.i("Directory at " + path + " already existed");
	        }
        }

        /// <summary>
        /// Lists the files that end with the suffix and cuts each name at its last dot, so
        /// "slot1.sav" becomes "slot1". This is the savename that FilePath adds the suffix back to.
        /// </summary>
        protected override string[] DoGetSavesFromDirectory(string path)
        {
	        string[] paths = Directory.GetFiles(path, "*"+Settings.SaveExtention);
	        for (int i = 0; i < paths.Length; i++)
	        {
		        paths[i] = Path.GetFileName(paths[i]);
		        paths[i] = paths[i].Substring(0, paths[i].LastIndexOf("."));
	        }
	        return paths;
        }

        /// <summary>
        /// data is serialized only when this process reaches Saving, so a queued save writes the
        /// object as it stands then, including changes made after the request.
        /// </summary>
        IEnumerator SavingProcess(string filePath, DataFormat format, string path, GameSave data)
        {
            // Polls once per frame. The first process to pass sets the flag before its next yield,
            // so another process resuming in the same frame keeps waiting.
            while (IsSaving)
            {
                yield return null;
            }
            IsSaving = true;
            GameSave copy = null;
            // Background path: serialization, the write and the re-read happen off the main
            // thread, while this coroutine only waits.
            if (Settings.SaveOtherThread)
            {
                yield return null;
                var thread = new System.Threading.Thread(() =>
                {
                    // Writes the captured local that this coroutine reads once IsAlive turns
                    // false.
                    copy = this.Saving(filePath, format, path, data);
                });
                thread.Name = "Saving";
                thread.IsBackground = true;

                // If Start throws, thread becomes null, polling is skipped and copy stays null, so
                // the save is reported as failed.
                try
                {
                    thread.Start();
                }
                catch (System.Exception)
                {
                    thread = null;
                }

                yield return null;

                if (thread != null)
                {
                    while (thread.IsAlive)
                    {
                        yield return null;
                    }
                }

                yield return null;
            }
            else
            {
	            // The inline path does serialization, the write and the re-read in the current
	            // frame.
	            copy = this.Saving(filePath, format, path, data);
            }

            IsSaving = false;
            // A write that failed or never ran leaves no copy and reports failure.
            OnSaveComplete(path, copy != null, copy);

            this.SaveCoroutine = null;
        }

        /// <summary>
        /// Deserializes the written bytes, so the cache gets a separate instance matching the file
        /// rather than the caller's object. A failed write is logged and gives null.
        /// </summary>
        private GameSave Saving(string filePath, DataFormat format, string path, GameSave data)
        {
	        byte[] saveData = null;
	        {
		        var serialization = SerializationUtility.SerializeValue(data, format);
		        saveData = serialization;
	        }
            try
            {
                File.WriteAllBytes(filePath, saveData);
            }
            catch (System.Exception e)
            {
                Log.e(string.Format("Can't save file at {0}. Cause {1}", filePath, e));
                return null;
            }
	        // Re-reading the bytes gives an instance that shares no references with data, so later
	        // changes to the caller's object don't reach the cached save.
	        return SerializationUtility.DeserializeValue<GameSave>(saveData, format);
        }
}
}
