// Plain stand-in for a sign-in service: Epic Online Services' InitializeOptions (Epic.OnlineServices.Platform).
namespace Epic.OnlineServices.Platform
{
    public class InitializeOptions
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
    }
}
