using System;
using System.IO;
using UnityEngine;

namespace Saves
{
	public class SavePathsStandalone : ISavePaths {

		public string DirectoryPath() {
			return GetDirectoryPath();
		}

		public string SavePath(string savename) {
			return Path.Combine(DirectoryPath(), savename);
		}

		public string GetCorruptedPath(string savename) {
			// The suffix uses local time to the minute, so two marks within one minute produce the
			// same name.
			return SavePath(savename) + ".corrupted_" + DateTime.Now.ToString("HH.mm.dd.MM.yyyy");
		}


		/// <summary>
		/// Documents/company/product/Saves; where the system has no documents folder (the path comes
		/// back empty), the player's data folder, so saves never land in the working directory.
		/// </summary>
		public static string GetDirectoryPath()
		{
			var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			if (string.IsNullOrEmpty(documents))
				return Path.Combine(Application.persistentDataPath, "Saves");
			return Path.Combine(documents, 
				Application.companyName, Application.productName, "Saves");
		}
	}
}
