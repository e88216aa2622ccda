// Plain stand-in for a sign-in service: Epic Online Services' AuthScopeFlags and LoginCredentialType
// (Epic.OnlineServices.Auth): only what src/ uses.
using System;

namespace Epic.OnlineServices.Auth
{
    [Flags]
    public enum AuthScopeFlags
    {
        BasicProfile = 1,
        FriendsList = 2,
        Presence = 4
    }

    public enum LoginCredentialType
    {
        AccountPortal,
        PersistentAuth
    }
}
