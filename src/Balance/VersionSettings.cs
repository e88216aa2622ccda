namespace Balance
{
    /// <summary>
    /// The build's version and edition.
    /// </summary>
    public class VersionSettings : BalanceObject
    {
        public string ShortVersion;
        public bool IsDemo;
        public bool IsDevBuild;
    }
}
