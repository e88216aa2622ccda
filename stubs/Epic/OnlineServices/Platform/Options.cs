// Plain stand-in for a sign-in service: Epic Online Services' platform Options (Epic.OnlineServices.Platform).
namespace Epic.OnlineServices.Platform
{
    public class Options
    {
        public string ProductId { get; set; }
        public string SandboxId { get; set; }
        public string DeploymentId { get; set; }
        public ClientCredentials ClientCredentials { get; set; }
    }
}
