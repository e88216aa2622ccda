/*
 * Methods that switch the I2 LocalizationManager language. SetLanguage ignores any name the
 * manager does not report as available, so the current language stays.
 */
using UnityEngine;
using UnityEngine.Events;

namespace I2.Loc
{
	public class Example_ChangeLanguage : MonoBehaviour
	{
		public void SetLanguage_English()
		{
			SetLanguage( "English");
		}

		public void SetLanguage_French()
		{
			SetLanguage( "French");
		}

		public void SetLanguage_Spanish()
		{
			SetLanguage( "Spanish");
		}

		public void SetLanguage( string LangName )
		{
			if (LocalizationManager.HasLanguage( LangName))
			    LocalizationManager.CurrentLanguage = LangName;
		}
	}
}
