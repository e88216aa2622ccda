/*
 * Makes a size match an aspect ratio by recomputing one side. A size already within tolerance is
 * returned unchanged unless isForce is set.
 */
using UnityEngine;

public static class PureResolutionExtensions {
    public static PureResolution Fit(this PureResolution resolution, bool isForce = false, float aspectRatio = PureResolution.DefaultAspectRatio) {
        if (resolution.IsFitRatio(aspectRatio) && !isForce) {
            return resolution;
        }

        // A portrait size keeps its width, and any other keeps its height; the cast truncates the
        // new side.
        if (resolution.Width < resolution.Height) {
            resolution.Height = (int) (resolution.Width / aspectRatio);
        }
        else {
            resolution.Width = (int) (resolution.Height * aspectRatio);
        }

        return resolution;
    }
}
