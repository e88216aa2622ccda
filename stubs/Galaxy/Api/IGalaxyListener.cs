// Plain stand-in for a sign-in service: GOG Galaxy SDK's IGalaxyListener (Galaxy.Api): the base of the listeners.
using System;

namespace Galaxy.Api
{
    public abstract class IGalaxyListener : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
