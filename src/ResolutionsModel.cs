/*
 * A balance asset that lists allowed screen sizes. AvailableResolutions returns the listed sizes
 * the current display reports, in Screen.resolutions order.
 */
using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;

public class ResolutionsModel : BalanceObject {
    [SerializeField] private List<PureResolution> Resolutions;

    public List<PureResolution> AvailableResolutions {
        get {
            var res = new List<PureResolution>();
            // Several display modes can share one size at different refresh rates, so res.Contains
            // keeps each size once.
            for (var i = 0; i < Screen.resolutions.Length; i++)
            for (var j = 0; j < Resolutions.Count; j++)
                if (Resolutions[j].Height == Screen.resolutions[i].height &&
                    Resolutions[j].Width == Screen.resolutions[i].width &&
                    !res.Contains(Resolutions[j])) {
                    res.Add(Resolutions[j]);
                }

            return res;
        }
    }

    /// <summary>
    /// When Unity resets the object, fills the list with every display size within 0.001 of 16:9.
    /// </summary>
    private void Reset() {
        Resolutions = new List<PureResolution>(
            Screen.resolutions
                .Select(x => new PureResolution(x.width, x.height))
                .Where(x => x.IsFitRatio()));
    }
}
