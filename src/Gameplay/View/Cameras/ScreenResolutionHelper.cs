/*
 * On Awake, picks a resolution from saved PlayerPrefs values or the display's current mode and may
 * apply it. A 16:9 resolution is used as a full-screen window; any other ratio is replaced by
 * PureResolution.DefaultResolution in a window.
 */
using UnityEngine;

namespace Gameplay.View.Cameras
{
    public class ScreenResolutionHelper : MonoBehaviour
    {
        private void Awake()
        {
            UpdateCurrentResolution();
        }

        private void UpdateCurrentResolution()
        {
            PureResolution current;
            if (PlayerPrefs.HasKey("ResolutionWidth"))
                current = new(PlayerPrefs.GetInt("ResolutionWidth"), PlayerPrefs.GetInt("ResolutionHeight"));
            else
                current = new(Screen.currentResolution.width, Screen.currentResolution.height);
            FullScreenMode mode;
            PureResolution resolution;
            bool isNeedSave = false;
            if (current.IsFitRatio(16f / 9f))
            {
                resolution = current;
                mode = FullScreenMode.FullScreenWindow;
            }
            else
            {
                isNeedSave = true;
                resolution = PureResolution.DefaultResolution;
                mode = FullScreenMode.Windowed;
            }

            // The non-short-circuit | evaluates both sides. The resolution is applied on first
            // launch or whenever the ratio was rejected, so a non-16:9 source reapplies the
            // default on every launch.
            if (!PlayerPrefs.HasKey("Launched") | isNeedSave)
            {
                PlayerPrefs.SetInt("Launched", 1);
                Screen.SetResolution(resolution.Width, resolution.Height, mode);
                Log.w($"Set new resolution {resolution}");
            }
        }
    }
}
