/*
 * Adapts the Epic Online Services platform to the game's ISdk, achievement and stat interfaces,
 * while stats and achievements live only in the inherited local cache. Creator builds an instance
 * from serialized product, sandbox, deployment and client settings. Init creates the platform,
 * reads login details from the command line and starts an asynchronous sign-in chain. That chain
 * tries persistent auth, falls back to the configured credential type, turns the resulting auth
 * token into a Connect login, and creates a Connect user when none exists, ending with
 * ProductUserId set. Update must keep running so the platform ticks and delivers those callbacks,
 * and Quit releases the platform.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.Logging;

namespace SDK
{
    public class EpicSDK : LocalCache, ISdk, ISdkAchievements, ISdkStats
    {
        /// <summary>
        /// Serialized settings object that builds a configured EpicSDK; the product name is fixed
        /// and the version comes from the build's short version string.
        /// </summary>
        public class Creator : ISdkCreator
        {
            [SerializeField] string Name;
            [SerializeField] private string ProductId;
            [SerializeField] private string SandboxId;
            [SerializeField] private string DeploymentId;
            [SerializeField] private string ClientId;
            [SerializeField] private string ClientSecret;
            public string Description => Name;
            public ISdk Create()
            {
                return new EpicSDK
                {
                    ProductId = ProductId,
                    ProductName = "WallWorld",
                    ProductVersion = ShortAccess.Version.ShortVersion,
                    ClientId = ClientId,
                    ClientSecret = ClientSecret,
                    SandboxId = SandboxId,
                    DeploymentId = DeploymentId
                };

            }

        }

        public SdkController Controller { get; private set; }
        /// <summary>
        /// Permissions requested by both login attempts: basic profile, friends list and presence.
        /// </summary>
        public AuthScopeFlags ScopeFlags => AuthScopeFlags.BasicProfile | AuthScopeFlags.FriendsList | AuthScopeFlags.Presence;

        bool Inited = false;
        string ProductName;
        string ProductVersion;
        string ProductId;
        string SandboxId;
        string DeploymentId;
        string ClientId;
        string ClientSecret;
        /// <summary>
        /// Minimum number of seconds between platform ticks; Update accumulates frame time against
        /// it.
        /// </summary>
        const float PlatformTickInterval = 0.1f;
        float PlatformTickTimer;

        Epic.OnlineServices.Platform.PlatformInterface PlatformInterface;
        ProductUserId ProductUserId;

        /// <summary>
        /// Result of the last successful Auth login. ConnectLogin reads its LocalUserId to copy the
        /// auth token, so it must be set before ConnectLogin runs.
        /// </summary>
        LoginCallbackInfo LoginCallbackInfo;
         /// <summary>
         /// Filled from the command line by CommandLineArgs and used only by LoginCommon; both stay
         /// null when the arguments are absent.
         /// </summary>
         string LoginCredentialId;
         string LoginCredentialToken;
        /// <summary>
        /// Credentials of the login that succeeded; their ExternalType is passed on to the Connect
        /// login.
        /// </summary>
        Credentials CredentialsCurrent;

        /// <summary>
        /// Credential type for the fallback login that runs after persistent auth fails; it is
        /// AccountPortal unless changed from outside.
        /// </summary>
        public LoginCredentialType LoginCredentialType = LoginCredentialType.AccountPortal;

        public bool Init(SdkController controller, Action onInitialAnswer)
        {
            Controller = controller;
            // Stats and achievements are kept in this in-memory cache.
            CreateCache(controller.AchievementSettings);

            // This static Initialize must succeed, or report that the platform is already
            // configured, before PlatformInterface.Create is called. Any other result falls
            // through to the error log, and Init returns false.
            var initializeResult = PlatformInterface.Initialize(new InitializeOptions
            {
                ProductName = ProductName,
                ProductVersion = ProductVersion
            });

            switch (initializeResult)
            {
                case Result.Success:
                case Result.AlreadyConfigured:

                    // Dev builds send every SDK log category at maximum verbosity into the game's
                    // log; other builds turn SDK logging off.
                    var logLevel = ShortAccess.Version.IsDevBuild ? LogLevel.VeryVerbose : LogLevel.Off;
                    LoggingInterface.SetLogLevel(LogCategory.AllCategories, logLevel);

                    LoggingInterface.SetCallback(logMessage =>
                    {
                        Log.i(logMessage.Message);
                    });

                    var options = new Options
                    {
                        ProductId = ProductId,
                        SandboxId = SandboxId,
                        DeploymentId = DeploymentId,
                        ClientCredentials = new ClientCredentials
                        {
                            ClientId = ClientId,
                            ClientSecret = ClientSecret,
                        }
                    };

                    // Create returns null on failure, which the next check handles.
                    PlatformInterface = Epic.OnlineServices.Platform.PlatformInterface.Create(options);


                    if (PlatformInterface == null)
                    {
                        Log.e("Failed to create platform");
                        return false;
                    }

                    // A Success result here means the game should be relaunched through the
                    // launcher, so the application quits and Init reports failure.
                    if (PlatformInterface.CheckForLauncherAndRestart() == Result.Success)
                    {
                        Log.e("Is not started from correct place");
                        Application.Quit();
                        return false;
                    }

                    Inited = true;
                    // Command line details must be parsed before logging in, because LoginCommon
                    // uses them when the persistent attempt fails.
                    CommandLineArgs();
                    Log.i("EpicSDK inited. AppID: 1");
                    // Login runs asynchronously: Init returns true before any result arrives, and
                    // callbacks come only while Update keeps ticking the platform.
                    LoginPersist();

                    

                    return true;
            
            }
            Log.e($"Failed to initialize platform: {initializeResult}");
            return false;

        }
        public void Update()
        {
            if (PlatformInterface != null)
            {
                // Frame time accumulates until it reaches the interval, and the timer is then
                // reset to zero rather than reduced, so any overshoot is dropped. At 0.033 seconds
                // per frame, three frames reach 0.099 and the fourth reaches 0.132, so Tick runs
                // every fourth frame.
                PlatformTickTimer += Time.deltaTime;
                if (PlatformTickTimer >= PlatformTickInterval)
                {
                    PlatformTickTimer = 0.0f;

                    PlatformInterface.Tick();
                }
            }
        }
        public void Destroy()
        {
        }

        public void Quit()
        {
            // Releases the instance and then shuts the SDK down. Clearing the field stops Update
            // from ticking and makes IsRunning return false.
            if (PlatformInterface != null)
            {
                PlatformInterface.Release();
                PlatformInterface = null;

                Epic.OnlineServices.Platform.PlatformInterface.Shutdown();
            }
        }

        /// <summary>
        /// Returns the Connect product user ID once the login chain has completed, and "Unknown"
        /// before that or when the chain failed.
        /// </summary>
        public string ID()
        {
            if (ProductUserId != null)
            {
                return ProductUserId.ToString();
            }
            return "Unknown";
        }
        /// <summary>
        /// Returns the same product user ID string as ID, not a display name.
        /// </summary>
        public string Nickname()
        {
            if (ProductUserId != null)
            {
                return ProductUserId.ToString();
            }
            return "Unknown";
        }

        public bool IsRunning()
        {
            return PlatformInterface != null;
        }
        /// <summary>
        /// Achievements are read from the local cache only; no Epic achievement call is made.
        /// </summary>
        public bool AchievementGet(Achievement ach)
        {
            return Achievements.TryGetOrDefault(ach);
        }
        public void AchievementSet(Achievement ach)
        {
            Achievements.TryGetOrSet(ach, true);
        }
        public void AchievementsSync()
        {
        }
        public void AchievementsReset()
        {
            // Keys are copied to a list first, so writing values during the loop does not change
            // the collection being enumerated.
            foreach (var ach in Achievements.Keys.ToList())
            {
                Achievements.TryGetOrSet(ach, false);

            }
        }
        public int StatGet(Stat stat)
        {
            // A stat missing from the cache reads as 0.
            if (Stats.TryGetValue(stat, out var statF))
                return statF;
            return 0;
        }
        public void StatSet(Stat stat, int value)
        {
            // The indexer adds the stat when it is not cached yet.
            Stats[stat] = value;
        }
        public void StatsStore()
        {
        }
        public void StatsReset()
        {
        }


        /// <summary>
        /// First login step: asks for a previously stored login through PersistentAuth, which needs
        /// no id or token.
        /// </summary>
        void LoginPersist()
        {
            Log.i("Try login persist");

            var loginOptions = new LoginOptions
            {
                Credentials = new Credentials()
                {
                    Type = LoginCredentialType.PersistentAuth,
                },
                ScopeFlags = ScopeFlags
            };


            PlatformInterface.GetAuthInterface().Login(loginOptions, null, loginCallbackInfo =>
            {
                // On success, stores the login result and the credentials that ConnectLogin needs,
                // then continues the chain.
                if (loginCallbackInfo.ResultCode == Result.Success)
                {
                    Log.i("LoginPersist succeeded");
                    LoginCallbackInfo = loginCallbackInfo;
                    CredentialsCurrent = loginOptions.Credentials;
                 
                    ConnectLogin();
                }
                else if (Epic.OnlineServices.Common.IsOperationComplete(loginCallbackInfo.ResultCode))
                {
                    // Only a completed failure falls back to LoginCommon; results that
                    // IsOperationComplete reports as not complete are ignored here.
                    Log.e("Login persist failed");

                    LoginCommon();
                }
            });
        }
        /// <summary>
        /// Second login step, using LoginCredentialType with the id and token parsed from the
        /// command line; both are null when those arguments were absent.
        /// </summary>
        void LoginCommon()
        {
            Log.i("Try login common");

            var loginOptions = new LoginOptions
            {
                Credentials = new Credentials()
                {
                    Type = LoginCredentialType,
                    Id = LoginCredentialId,
                    Token = LoginCredentialToken,
                },
                ScopeFlags = ScopeFlags
            };

            PlatformInterface.GetAuthInterface().Login(loginOptions, null, loginCallbackInfo =>
            {
                if (loginCallbackInfo.ResultCode == Result.Success)
                {
                    Log.i("Login succeeded");
                    LoginCallbackInfo = loginCallbackInfo;
                    CredentialsCurrent = loginOptions.Credentials;

                    ConnectLogin();
                }
                else if (Epic.OnlineServices.Common.IsOperationComplete(loginCallbackInfo.ResultCode))
                {
                    // A failed fallback only logs, so ProductUserId stays null and ID keeps
                    // returning "Unknown".
                    Log.i("Login failed: " + loginCallbackInfo.ResultCode);
                }
            });
        }
        /// <summary>
        /// Exchanges the Auth access token for a Connect login. It runs after an Auth login and
        /// again after a Connect user has been created.
        /// </summary>
        void ConnectLogin()
        {
            Log.i("Try connect login");
            var userAuthToken = CopyUserAuthToken();

            // A null token means nothing could be copied for the stored LocalUserId, and the chain
            // stops here.
            if (userAuthToken != null)
            {
                var options = new Epic.OnlineServices.Connect.LoginOptions
                {
                    Credentials = new Epic.OnlineServices.Connect.Credentials
                    {
                        Type = CredentialsCurrent.ExternalType,
                        Token = userAuthToken.AccessToken
                    }
                };

                var authInterface = PlatformInterface.GetConnectInterface();
                authInterface.Login(options, null, OnConnectLogin);
            }
            else
            {
                Log.e("ConnectLogin failed. No token");
            }
        }
        /// <summary>
        /// Copies the auth token for the user from the last successful Auth login and returns the
        /// out value as it is, null included.
        /// </summary>
        Token CopyUserAuthToken()
        {
            var options = new CopyUserAuthTokenOptions();
            PlatformInterface.GetAuthInterface().CopyUserAuthToken(options, LoginCallbackInfo.LocalUserId, out var result);
            return result;
        }
        /// <summary>
        /// Handles the Connect login result; success sets ProductUserId, which ID and Nickname then
        /// report.
        /// </summary>
        void OnConnectLogin(Epic.OnlineServices.Connect.LoginCallbackInfo loginCallbackInfo)
        {
            if (loginCallbackInfo.ResultCode == Result.Success)
            {
                ProductUserId = loginCallbackInfo.LocalUserId;
                Log.i($"OnConnectLogin success {ProductUserId}");
            }
            else if (loginCallbackInfo.ResultCode == Result.InvalidUser)
            {
                // InvalidUser means the Epic account has no Connect user yet, and the continuance
                // token from this result is what CreateUser needs.
                Log.i($"OnConnectLogin: InvalidUser. Will created new User");
                CreateConnectUser(loginCallbackInfo.ContinuanceToken);
            }
            else if (Epic.OnlineServices.Common.IsOperationComplete(loginCallbackInfo.ResultCode))
            {
                Log.e($"OnConnectLogin Failed {loginCallbackInfo.ResultCode}");
            }
        }
        void CreateConnectUser(ContinuanceToken continuanceToken)
        {
            Log.i("Try ro create user");
            var createUserOptions = new Epic.OnlineServices.Connect.CreateUserOptions
            {
                ContinuanceToken = continuanceToken
            };

            PlatformInterface.GetConnectInterface().CreateUser(createUserOptions, null, OnCreateUser);
        }
        void OnCreateUser(Epic.OnlineServices.Connect.CreateUserCallbackInfo createUserCallbackInfo)
        {
            if (createUserCallbackInfo.ResultCode == Result.Success)
            {
                Log.i("OnUser created. Will connect logic");
                // After the user is created, the whole Connect login runs again with a freshly
                // copied token, so that OnConnectLogin can set ProductUserId.
                ConnectLogin();
            }
            else if (Epic.OnlineServices.Common.IsOperationComplete(createUserCallbackInfo.ResultCode))
            {
                Log.e("OnCreateUser failed");
            }
        }


        void CommandLineArgs()
        {
            // Arguments are matched by substring and split on '=', keeping the piece after the
            // first '='. For "-epicuserid=abc" the id becomes "abc". An argument without '=' is
            // ignored, and a value that itself contains '=' keeps only the text before its next
            // '='.
            var args = System.Environment.GetCommandLineArgs();
            StringBuilder str = new StringBuilder();

            for (int i = 0; i < args.Length; i++)
            {
                // Parse Password.
                if (args[i].Contains("-AUTH_PASSWORD"))
                {
                    var split = args[i].Split('=');
                    if (split.Length > 1)
                    {
                        LoginCredentialToken = split[1];
                        // The token is never written to the log; only a placeholder is appended.
                        str.Append("LoginCredentialToken: <hidden> ");
                    }
                }

                // Parse UserId.
                if (args[i].Contains("-epicuserid"))
                {
                    var split = args[i].Split('=');
                    if (split.Length > 1)
                    {
                        LoginCredentialId = split[1];
                        str.Append("LoginCredentialId: " + LoginCredentialId + " ");
                    }
                }
            }

            if (str.Length > 0)
            {
                str.Insert(0, "Login details from commandline: ");
                // The collected summary, which includes the user id, is logged only in dev builds.
                if (ShortAccess.Version.IsDevBuild)
                    Log.i(str.ToString());

            }
            else
            {
                Log.i("Logic details from commandlien: None");

            }
        }

        public Queue<Func<bool>> AsyncCommands = new Queue<Func<bool>>();



    }
}
