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


		public static string GetDirectoryPath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), 
				Application.companyName, Application.productName, "Saves");
		}
	}
}
