/// <summary>
/// Save record for one profile. ProfileEntityContainer fills only Profile.
/// </summary>
public class GameSave
{
    public string Version;
    /// <summary>
    /// Game build version
    /// </summary>
    public string GameVersion;
    /// <summary>
    /// Current level, mission or scene the player is in.
    /// </summary>
    public string Level;
    /// <summary>
    /// Timestamp of when this save was last updated.
    /// </summary>
    public string Timestamp;

    public ProfileEntity Profile;
}
