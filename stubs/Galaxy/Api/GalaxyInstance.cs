// Plain stand-in for a sign-in service: GOG Galaxy SDK's GalaxyInstance (Galaxy.Api), answering as when no
// Galaxy client is running: Init throws GalaxyInstance.Error; afterwards nobody is signed in, requests do nothing.
using System;

namespace Galaxy.Api
{
    public static class GalaxyInstance
    {
        public class Error : Exception
        {
            public Error(string message) : base(message)
            {
            }
        }

        private static readonly IUser UserInstance = new IUser();
        private static readonly IStats StatsInstance = new IStats();
        private static readonly IFriends FriendsInstance = new IFriends();
        private static readonly IListenerRegistrar RegistrarInstance = new IListenerRegistrar();

        public static void Init(InitParams initParams)
        {
            throw new Error("GOG Galaxy client is not running");
        }

        public static void ProcessData()
        {
        }

        public static void Shutdown(bool unloadModule)
        {
        }

        public static IUser User()
        {
            return UserInstance;
        }

        public static IStats Stats()
        {
            return StatsInstance;
        }

        public static IFriends Friends()
        {
            return FriendsInstance;
        }

        public static IListenerRegistrar ListenerRegistrar()
        {
            return RegistrarInstance;
        }
    }
}
