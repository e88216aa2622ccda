/*
 * Adapts the GOG Galaxy SDK to the game's ISdk, achievement and stat interfaces, keeping values in
 * the inherited local cache and mirroring writes to Galaxy while a user is signed in. Creator
 * chooses demo or final credentials. Init starts Galaxy and sign-in and registers the stats
 * listeners, and Update pumps Galaxy so their callbacks arrive. A successful sign-in requests the
 * user's stats, the retrieve listener copies them into the cache, and the first such copy invokes
 * the initial-answer callback. When Galaxy fails to start, InitedFull stays false and the Galaxy
 * calls in Update, Destroy and Quit are skipped.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using System;
using UnityEngine.Assertions;
using System.Linq;
using Galaxy.Api;
using Object = UnityEngine.Object;

namespace SDK
{
    public class GogSdk : LocalCache, ISdk, ISdkAchievements, ISdkStats
    {
        /// <summary>
        /// Serialized settings holding two credential sets; Create picks the demo set when the
        /// build is a demo and the final set otherwise.
        /// </summary>
        public class Creator : ISdkCreator
        {
            [SerializeField] string Name;

            [SerializeField] private uint AppIdFinal;
            [SerializeField] private string ClientIdFinal;
            [SerializeField] private string ClientSecretFinal;

            [SerializeField] private uint AppIdDemo;
            [SerializeField] private string ClientIdDemo;
            [SerializeField] private string ClientSecretDemo;
            public string Description => Name;


            public ISdk Create()
            {

                uint appId;
                string clientId;
                string clientSecret;

                if (ShortAccess.Version.IsDemo)
                {
                    appId = AppIdDemo;
                    clientId = ClientIdDemo;
                    clientSecret = ClientSecretDemo;

                }
                else
                {
                    appId = AppIdFinal;
                    clientId = ClientIdFinal;
                    clientSecret = ClientSecretFinal;

                }

                return new GogSdk
                {
                    AppId = appId,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                };

            }

        }

        /// <summary>
        /// Forwards Galaxy sign-in results to the actions set by Init; a lost authorization is only
        /// logged.
        /// </summary>
        private class AuthenticationListener : GlobalAuthListener
        {
            public System.Action SuccessAction;
            public System.Action FailAction;
            public override void OnAuthSuccess()
            {
                Log.i("Sign in: successfully");
                SuccessAction?.Invoke();
            }

            public override void OnAuthFailure(FailureReason failureReason)
            {
                Log.e($"Sign in: failed. " + failureReason);
                FailAction?.Invoke();
            }

            public override void OnAuthLost()
            {
                Log.e("Sign in: authorization lost");
            }
        }
        /// <summary>
        /// Only logs the outcome of each StoreStatsAndAchievements call.
        /// </summary>
        private class UserStatsAndAchievementsStoreHandler : IStatsAndAchievementsStoreListener
        {
            public override void OnUserStatsAndAchievementsStoreSuccess()
            {
                Log.i("Stats and achievements: successfully stored");
            }
            public override void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason)
            {
                Log.e($"Stats and achievements: store failed. {failureReason}");
            }
        }
        /// <summary>
        /// Runs SucessAction after the user's stats and achievements have been retrieved; a failure
        /// is only logged.
        /// </summary>
        private class UserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
        {

            public System.Action SucessAction;
            public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason)
            {
                Log.e($"Stats and achievements: retrieve fail. {failureReason}");
            }

            public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
            {
                Log.i("Stats and achievements: successfully retrieved");

                SucessAction?.Invoke();

            }
        }

        public SdkController Controller { get; private set; }

        /// <summary>
        /// True only after GalaxyInstance.Init has succeeded; it guards the Galaxy calls in Update,
        /// Destroy and Quit.
        /// </summary>
        bool InitedFull = false;
        uint AppId;
        string ClientId;
        string ClientSecret;

        /// <summary>
        /// Callback from the caller of Init; UserStatsRecieved invokes it once and then clears it.
        /// </summary>
        System.Action OnInitialAnswer;

        AuthenticationListener AuthListener;
        UserStatsAndAchievementsRetrieveListener StatsRetrieveListener;
        UserStatsAndAchievementsStoreHandler StatsStoreHandler;

        /// <summary>
        /// ID prefixes that tell a real Galaxy ID from a generated local one. The third constant is
        /// the PlayerPrefs key under which the generated id is saved.
        /// </summary>
        public const string GOG_ID_Real_Prefix = "GOG";
        public const string GOG_ID_Generated_Prefix = "GENGOG";
        public const string GOG_Local_ID_Saved = "GOGLIS";
        string CachedLocalId;
        /// <summary>
        /// Loaded lazily from PlayerPrefs, or created as "GENGOG" followed by a new GUID and saved
        /// at once. The same id is therefore returned across sessions until that preference is
        /// removed.
        /// </summary>
        string LocalId
        {
            get
            {
                if (string.IsNullOrEmpty(CachedLocalId))
                {
                    CachedLocalId = PlayerPrefs.GetString(GOG_Local_ID_Saved, null);
                    if (string.IsNullOrEmpty(CachedLocalId))
                    {
                        CachedLocalId = $"{GOG_ID_Generated_Prefix}{Guid.NewGuid().ToString()}";
                        Log.i("Local id was generated = " + CachedLocalId + ". Miss previous id");
                        PlayerPrefs.SetString(GOG_Local_ID_Saved, CachedLocalId);
                        PlayerPrefs.Save();
                    }
                    else
                    {
                        Log.i("Use last cached Id = " + CachedLocalId + " as Local ID ");
                    }

                }
                return CachedLocalId;
            }
        }

        public bool Init(SdkController controller, System.Action onInitialAnswer)
        {
            Controller = controller;
            OnInitialAnswer = onInitialAnswer;
            // The local cache is built first, so stats and achievements are kept locally even when
            // Galaxy fails to start, and before the retrieve listener is registered.
            // UserStatsRecieved only overwrites keys that already exist in it.
            CreateCache(Controller.AchievementSettings);

            try
            {
                GalaxyInstance.Init(new InitParams(ClientId, ClientSecret));
                InitedFull = true;
                Log.i($"Gog fully inited. Appid: {AppId}");
            }
            catch (GalaxyInstance.Error galaxyError)
            {
                Log.e("Failed to initialize GOG Galaxy: Error = " + galaxyError);
                // A Galaxy init failure still returns true: the game keeps running on the local
                // cache, and InitedFull stays false.
                return true;
            }


            // Ties sign-in results to OnAuthSuccess and OnAuthFailed; the listener is kept in a
            // field so that Destroy can dispose it.
            AuthListener = new AuthenticationListener
            {
                SuccessAction = OnAuthSuccess,
                FailAction = OnAuthFailed,
            };

      

            try
            {
                // Sign-in is asynchronous, and its result reaches AuthListener while Update pumps
                // Galaxy. A thrown exception is logged, and Init still continues.
                GalaxyInstance.User().SignInGalaxy();
            }
            catch (Exception e)
            {
                Log.e($"GalaxyInstance.User ().SignIn failed due to = {e}");
            }

         
            StatsRetrieveListener = new UserStatsAndAchievementsRetrieveListener
            {
                SucessAction = UserStatsRecieved
            };
            StatsStoreHandler = new UserStatsAndAchievementsStoreHandler();

            // The retrieve listener receives the answer to the request made in OnAuthSuccess, and
            // the store handler reports each StoreStatsAndAchievements call.
            GalaxyInstance.ListenerRegistrar().Register(ListenerType.STATS_AND_ACHIEVEMENTS_STORE, StatsStoreHandler);
            GalaxyInstance.ListenerRegistrar().Register(ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE, StatsRetrieveListener);


            return true;
        }

        public void Update()
        {
            if (InitedFull)
            {
                // Pumps Galaxy every frame; pending listener callbacks are delivered during this
                // call.
                GalaxyInstance.ProcessData();
            }
        }
        public void Destroy()
        {
            // Listeners are unregistered before they are disposed, and each field is cleared so
            // that a second call skips disposal.
            if (InitedFull)
            {
                GalaxyInstance.ListenerRegistrar().Unregister(ListenerType.STATS_AND_ACHIEVEMENTS_STORE, StatsStoreHandler);
                GalaxyInstance.ListenerRegistrar().Unregister(ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE, StatsRetrieveListener);

            

                if (AuthListener != null)
                {
                    AuthListener.Dispose();
                    AuthListener = null;
                }
                if (StatsRetrieveListener != null)
                {
                    StatsRetrieveListener.Dispose();
                    StatsRetrieveListener = null;
                }
                if (StatsStoreHandler != null)
                {
                    StatsStoreHandler.Dispose();
                    StatsStoreHandler = null;
                }
            }
        }

        public void Quit()
        {
            if(InitedFull)
                GalaxyInstance.Shutdown(true);
        }

        public string ID()
        {
            // A signed-in user gets "GOG" followed by their Galaxy ID; otherwise the persisted
            // generated LocalId is returned.
            if (IsSignedIn())
            {
                return $"{GOG_ID_Real_Prefix}{GalaxyInstance.User().GetGalaxyID().ToString()}";
            }
            return LocalId;
        }
        public string Nickname()
        {
            if (IsSignedIn())
            {
                return GalaxyInstance.Friends().GetPersonaName();
            }
            // Falls back to the operating system user name when no one is signed in.
            return Environment.UserName;
        }

    

     
        public bool AchievementGet(Achievement ach)
        {
            return Achievements.TryGetOrDefault(ach);
        }
        public void AchievementSet(Achievement ach)
        {
            // The cache is written first, so the unlock is kept locally even when offline or when
            // the Galaxy call throws.
            Achievements.SetOrCreate(ach, true);
            if (IsSignedIn())
            {
                try
                {
                    // Each unlock is stored on Galaxy immediately; an exception is logged and
                    // swallowed.
                    GalaxyInstance.Stats().SetAchievement(ach.name);
                    GalaxyInstance.Stats().StoreStatsAndAchievements();
                }
                catch (Exception e)
                {
                    Log.e($"[SetAchievement] failed {e}");
                }
            }
        }
        public void AchievementsReset()
        {
        }
        public void AchievementsSync()
        {
        }
     
        public int StatGet(Stat stat)
        {
            if (Stats.TryGetValue(stat, out var statF))
                return statF;
            return 0;
        }
        public void StatSet(Stat stat, int value)
        {
            // The cached value is updated before the Galaxy write, so it survives a thrown
            // exception or a missing sign-in.
            Stats[stat] = value;
            if (IsSignedIn())
            {
                try
                {
                    GalaxyInstance.Stats().SetStatInt(stat.name, value);
                    GalaxyInstance.Stats().StoreStatsAndAchievements();
                }
                catch (Exception e)
                {
                    Log.e($"[SetStat] failed {e}");
                }
            }

        }
        /// <summary>
        /// Pushes every cached stat and then stores them all with one call; nothing happens when no
        /// one is signed in.
        /// </summary>
        public void StatsStore()
        {
            if (IsSignedIn())
            {
                try
                {
                    foreach (var statKv in Stats)
                    {
                        GalaxyInstance.Stats().SetStatInt(statKv.Key.name, statKv.Value);
                    }
                    GalaxyInstance.Stats().StoreStatsAndAchievements();
                }
                catch (Exception e)
                {
                    Log.e($"[UpdateStats] failed {e}");
                }
            }
        }
        public void StatsReset()
        {
            // Rebuilds the local cache from the achievement settings and resets Galaxy's values.
            // It then requests them again with StatsRetrieveListener, so that UserStatsRecieved
            // overwrites the cache with the reset values.
            CreateCache(Controller.AchievementSettings);
            GalaxyInstance.Stats().ResetStatsAndAchievements();

            GalaxyInstance.Stats().RequestUserStatsAndAchievements(GalaxyInstance.User().GetGalaxyID(), StatsRetrieveListener);

        }

        /// <summary>
        /// Any Galaxy error is logged and treated as not signed in.
        /// </summary>
        bool IsSignedIn()
        {
            bool isSignedIn = false;
            try
            {
                isSignedIn = GalaxyInstance.User().SignedIn();
            }
            catch (GalaxyInstance.Error galaxyError)
            {
                Log.e("Could not check user signed in status for reason " + galaxyError);
            }
            return isSignedIn;
        }
        bool IsLoggedOn()
        {
            // Being signed in is checked first, and an exception from IsLoggedOn counts as not
            // logged on.
            if (!IsSignedIn())
            {
                return false;
            }
            bool isLoggedOn = false;

            try
            {
                isLoggedOn = GalaxyInstance.User().IsLoggedOn();
            }
            catch (Exception e)
            {
                Log.e("Could not check user logged in status for reason " + e);
            }

            return isLoggedOn;
        }

        /// <summary>
        /// A successful sign-in starts retrieval of the signed-in user's stats. The answer goes to
        /// the registered retrieve listener and on to UserStatsRecieved.
        /// </summary>
        private void OnAuthSuccess()
        {
            Log.i("Request user stats and achievements");
            GalaxyInstance.Stats().RequestUserStatsAndAchievements();
        }
        private void OnAuthFailed()
        {
            // Failure only logs, and the cache keeps its local values.
            Log.e("Auth failed");
        }

        /// <summary>
        /// Copies Galaxy's values into the cache for keys already present, and does nothing when no
        /// one is signed in.
        /// </summary>
        void UserStatsRecieved()
        {
            if (IsSignedIn())
            {

                foreach (var ach in Achievements.Keys.ToList())
                {
                    // Each key is read in its own try block, so one failing achievement keeps its
                    // cached value while the loop goes on; the unlock time is read but not stored.
                    bool ach_is_unlocked = false;
                    uint ach_unlock_time = 0U;
                    try
                    {
                        GalaxyInstance
                                .Stats()
                                .GetAchievement(
                                                ach.name,
                                                ref ach_is_unlocked,
                                                ref ach_unlock_time);
                        Achievements[ach] = ach_is_unlocked;
                    }
                    catch (GalaxyInstance.Error e)
                    {
                        Log.e($"Can't get achievement = {ach.name} for reason: {e}");
                    }
                }

                // Stats follow the same per-key rule as achievements, with keys copied to a list
                // before the cache is written.
                foreach (var stat in Stats.Keys.ToList())
                {
                    try
                    {
                        Stats[stat] = GalaxyInstance
                           .Stats()
                           .GetStatInt(stat.name);
               
                    }
                    catch (GalaxyInstance.Error e)
                    {
                        Log.e($"Can't get stat = {stat} for reason: {e}");
                    }
                }

          

                // The initial answer fires only after the first retrieval and is then cleared, so
                // later retrievals, such as the one after StatsReset, do not fire it again.
                if (OnInitialAnswer != null)
                {
                    Log.i("OnInitial answer received");
                    OnInitialAnswer();
                    OnInitialAnswer = null;
                }

            }
        }
    

    }
}
