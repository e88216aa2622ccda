using Sirenix.Serialization;

/// <summary>
/// Holds the save file format string and the Odin DataFormat.
/// </summary>
public class SaveFileSettings
{
    /// <summary>
    /// FileFormat
    /// </summary>
    public string FileFormat;
    /// <summary>
    /// Odin Serialization Data Format
    /// </summary>
    public DataFormat DataFormat;
}
