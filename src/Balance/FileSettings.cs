/*
 * Balance asset that describes save files: format entries, save names and whether saving runs on
 * another thread.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace Balance
{
	public class FileSettings : BalanceObject
	{
		/// <summary>
		/// Reads File[0], so File must hold at least one entry.
		/// </summary>
		public string SaveExtention { get { return File[0].FileFormat;} }
		public bool SaveOtherThread;
		
		public List<SaveFileSettings> File = new List<SaveFileSettings>();
		public List<string> SaveFileNames = new List<string>();
	}
}
