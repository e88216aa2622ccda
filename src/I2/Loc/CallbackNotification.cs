/*
 * I2 Localization callback: when the main translation is not empty, it replaces the {PLAYER_COLOR}
 * token with the translation of the Color/Red term.
 */
using UnityEngine;

namespace I2.Loc
{
    public class CallbackNotification : MonoBehaviour
    {
        #region Event Handlers
        public void OnModifyLocalization()
        {
            if (!string.IsNullOrEmpty(Localize.MainTranslation))
            {
                string PlayerColor = LocalizationManager.GetTranslation("Color/Red");
                Localize.MainTranslation = Localize.MainTranslation.Replace("{PLAYER_COLOR}", PlayerColor);
            }
        }
        #endregion
    }
}
