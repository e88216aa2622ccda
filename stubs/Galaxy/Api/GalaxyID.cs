// Plain stand-in for a sign-in service: GOG Galaxy SDK's GalaxyID (Galaxy.Api).
// Nobody is signed in, so the only id handed out is 0.
namespace Galaxy.Api
{
    public class GalaxyID
    {
        private readonly ulong Value;

        internal GalaxyID(ulong value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
