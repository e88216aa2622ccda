/*
 * A serializable width-and-height pair with equality on both fields, a "WxH" text form, and an
 * aspect-ratio test with 0.001 tolerance. It also holds the PlayerPrefs key names the options code
 * uses to save the chosen size.
 */
using System;
using UnityEngine;

[Serializable]
public struct PureResolution : IEquatable<PureResolution> {
    public const float Epsilon = 0.001f;
    public const float DefaultAspectRatio = 16f / 9f;

    public static readonly PureResolution DefaultResolution = new PureResolution(1280, 720);

    public const string ResolutionHeightKey = "ResolutionHeight";
    public const string ResolutionWidthKey = "ResolutionWidth";

    private const char Separator = 'x';
    public int Width;
    public int Height;

    public PureResolution(int width, int height) {
        Width = width;
        Height = height;
    }

    public bool Equals(PureResolution res) {
        return Width == res.Width && Height == res.Height;
    }

    public override string ToString() {
        return $"{Width}{Separator}{Height}";
    }

    /// <summary>
    /// Splits on 'x' and parses the first two parts: "1920x1080" gives 1920x1080, and any part
    /// after the second is ignored. "1920" or "axb" gives default, which is 0x0.
    /// </summary>
    public static PureResolution FromString(string input) {
        var parse = input.Split(Separator);
        if (parse.Length < 2) {
            return default;
        }

        var success1 = int.TryParse(parse[0], out var width);
        var success2 = int.TryParse(parse[1], out var height);
        if (!success1 || !success2) {
            return default;
        }

        return new PureResolution(width, height);
    }

    /// <summary>
    /// For 1280x720, 1280 / 720 = 1.7778, which is within 0.001 of 16/9. A zero Height makes the
    /// quotient infinite or NaN, so the test fails.
    /// </summary>
    public bool IsFitRatio(float ratio = DefaultAspectRatio) {
        return Mathf.Abs(ratio - ((float) Width / Height)) <= Epsilon;
    }
}
