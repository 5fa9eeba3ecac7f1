/*
 * Runs the login screen and chains the login steps through callbacks. Awake prepares logging,
 * folders, input and shared objects, and reads -spmap, -name and -pw from the command line. Start
 * fills the fields from saved settings and starts an automatic login when both a name and a
 * password were passed. A click checks the version flag, loads config, connects, migrates cache
 * folders, saves remember-me data, checks the build, asks about maintenance and validates the
 * user. It then creates the room and loads the game. Each step reports failure by setting
 * _errorMessage, which Update shows and clears.
 */
using System;
using System.Collections;
using System.IO;
using Login;
using CustomClasses;
using CustomClasses.InputSystem;
using CustomClasses.Login;
using CustomClasses.ReplaySystem;
using CustomClasses.UI;
using LobbyServiceLayer;
using PlayerIOClient;
using Rewired;
using Svelto.Tasks;
using UnityEngine;
using Utility;
using Console = Utility.Console;

namespace Login {
    class Login : MonoBehaviour {
        public UIInput username;
        public UIInput password;
        public UIToggle rememberMe;
        public GenericErrorDialogue errorDialog;
        public GenericLoadingScreen loadingScreen;
        public GameObject steamLogo;
        public GameObject gameAnalytics;
        /// <summary>
        /// Created anew on each login click. It is stopped when an error is reported and just
        /// before the game starts loading.
        /// </summary>
        TaskRoutine _loginTimeoutCheckTask;

        /// <summary>
        /// Empty means no pending error. A later write before the next Update replaces an earlier
        /// one.
        /// </summary>
        string _errorMessage = string.Empty;
        string _stackTrace = string.Empty;
        string _username, _password;
        bool _rememberMe;
        /// <summary>
        /// Set by the config load callback, and connecting only goes ahead when it is true.
        /// </summary>
        bool _errorLogReady = false;
        /// <summary>
        /// Set when maintenance is reported, so a following disconnect doesn't add its own message.
        /// </summary>
        bool _isInMaintenance = false;

        /// <summary>
        /// The web-service connection of the request in flight. It is cleared when that request's
        /// reply or failure arrives.
        /// </summary>
        WebServiceConnection _connection;

        /// <summary>
        /// True only when both -name and -pw were given. It skips loading and saving remembered
        /// credentials.
        /// </summary>
        bool _autoLogin = false;
        string _autoLoginName;
        string _autoLoginPw;

        void Awake() {
            WorldSwitching.SubmitGameState(GameState.Login);

            LogDispatcher.Initiate();
            // Both callbacks feed OnGenericError, so logged exceptions become login errors.
            // OnDestroy removes them.
            LogDispatcher.LogCallback += OnGenericError;
            LogDispatcher.LogCallbackThreaded += OnGenericError;

            PersistentDataFolder.Start();
            AssetsFolder.Start();
            InputInjector.Run(FindObjectOfType<InputManager>());

            ValidateScreenResolution();

            InitErrors.Init();                  // Initialising the errors we want to use and getting their strings loaded up
            MainThreadCaller.Init();

            gameObject.AddComponent<SplashScreenHandler>();

            // A focus listener object that survives scene changes.
            GameObject gameFocusListener = new GameObject("GameFocusListener");
            gameFocusListener.AddComponent<GameFocus>();
            GameObject.DontDestroyOnLoad(gameFocusListener);

            // Create the controller
            if (ToggleUIController.Instance == null) {
                GameObject uiTrackObject = new GameObject("UI Toggle Controller");
                ToggleUIController.Instance = uiTrackObject.AddComponent<ToggleUIController>();
                GameObject.DontDestroyOnLoad(uiTrackObject);
            }
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            bool lookupSpMapNext = false;
            // The argument after -spmap names the singleplayer map. For "-spmap Arena" the loop
            // flags the match, submits "Arena" on the next pass and stops. A trailing -spmap
            // submits nothing.
            for (int i = 0; i < commandLineArgs.Length; i++) {
                if (lookupSpMapNext) {
                    Utility.Console.SystemLog("spmap commandline arg found: " + commandLineArgs[i]);
                    WorldSwitching.SubmitSingleplayerMapName(commandLineArgs[i]);
                    break;
                }
                if (commandLineArgs[i].CompareTo("-spmap") == 0)
                    lookupSpMapNext = true;
            }

            // -name and -pw each take the following argument and are ignored when the flag is
            // last. A repeated flag keeps the later value.
            for (int i = 0; i < commandLineArgs.Length; i++) {
                string arg = commandLineArgs[i];
                if (arg == "-name" && i + 1 < commandLineArgs.Length) {
                    _autoLoginName = commandLineArgs[i + 1];
                }
                if (arg == "-pw" && i + 1 < commandLineArgs.Length) {
                    _autoLoginPw = commandLineArgs[i + 1];
                }
            }

            _autoLogin = !string.IsNullOrEmpty(_autoLoginName) && !string.IsNullOrEmpty(_autoLoginPw);
        }

        void OnGenericError(string condition, string stackTrace, LogType type) {
            // Only exceptions count; the message is queued for Update to display.
            if (type != LogType.Exception)
                return;

            _errorMessage = condition;
            _stackTrace = stackTrace;
        }

        void Start() {
            // The Data folder beside the executable's data folder is created up front.
            string croppedExecutablePath = Application.dataPath + "/../Data/";
            if(!Directory.Exists(croppedExecutablePath))
                DirectoryUtil.CreateDirectoryAndLog(croppedExecutablePath);

            // A load failure is only logged, and the null check on Current below handles the
            // unusable case.
            try { PersistentSettings.Load(); } catch (Exception e) { Debug.LogException(e); }
            steamLogo.SetActive(SteamManager.Instance.isSteamAvailable);
            username.value = string.Empty;
            password.value = string.Empty;
            password.characterLimit = 28;

            // Without settings the fields stay empty, the queued error is shown, and no auto login
            // is attempted.
            if(PersistentSettings.Current == null) {
                string err = "Error: Failed to properly load PersistentSettings !";
                Console.LogError(err);
                _errorMessage = err;
                return;
            }

            if (_autoLogin) {
                // Command-line credentials replace the saved ones. Remember-me is turned off for
                // them.
                username.isSelected = false;
                _username = _autoLoginName;
                _password = _autoLoginPw;
                _rememberMe = false;
            } else {
                username.isSelected = true;
                // The saved name is restored whether or not remember-me is on, and the password
                // only when RememberMe is above zero.
                _username = StringEncUtil.Decrypt(PersistentSettings.Current.Login.NameKey);
                _rememberMe = PersistentSettings.Current.Login.RememberMe > 0;
                if (_rememberMe) {
                    _password = StringEncUtil.Decrypt(PersistentSettings.Current.Login.PassKey);
                }
            }

            username.value = _username;
            password.value = _password;
            rememberMe.value = _rememberMe;

            CurseOverlayHelper.Initialize();

            // Every button sound component present at start gets the same click sound.
            var uiButtons = FindObjectsOfType<UIButtonSounds>();
            foreach (var button in uiButtons) {
                button.onClickSound = AudioFabricGameEvents.GUIClick;
            }

            // Takes the same path as a manual click, using the values just written into the
            // fields.
            if (_autoLogin) {
                Console.SystemLog("Auto login as " + _username);
                OnClickLoginButton();
            }

            Console.SystemLog("Date: "+ DateTime.Now);
            Console.SystemLog("UTC Date: " + DateTime.UtcNow);
            Console.SystemLog("Memory Size: " + SystemInfo.systemMemorySize);
            Console.SystemLog("Processor Type: " + SystemInfo.processorType);
            Console.SystemLog("OS: " + SystemInfo.operatingSystem);
            Application.backgroundLoadingPriority = ThreadPriority.High;
            Console.SystemLog("Application.backgroundLoadingPriority: " + Application.backgroundLoadingPriority);
        }

        /// <summary>
        /// The current size stays only if it matches one of the listed screen resolutions and is at
        /// least 800 wide. Otherwise the window switches to windowed 1024x768. For example,
        /// 1920x1080 in the list is kept and 640x480 is replaced.
        /// </summary>
        static void ValidateScreenResolution() {
            var zoomedOutScreen = new Resolution() {
                width = 1024,
                height = 768
            };
            var screenResolutions = Screen.resolutions;
            var ok = false;
            foreach (var res in screenResolutions) {
                if (Screen.width == res.width && Screen.height == res.height && Screen.width >= 800) {
                    ok = true;
                    break;
                }
            }
            if (!ok) {
                Screen.SetResolution(zoomedOutScreen.width, zoomedOutScreen.height, false);
            }
        }

        /// <summary>
        /// Passed to MaintenanceMode during login. The flag silences disconnect messages, and
        /// Update shows the body text.
        /// </summary>
        void InMaintenanceMode(string bodyText) {
            _isInMaintenance = true;
            _errorMessage = bodyText;
        }

        #region Buttons
        public void OnSubmitPassword() {
            // UIInput.current is the input that raised the submit event.
            SubmitPassword(UIInput.current.value);
        }

        void SubmitPassword(string text) {
            _password = text;
        }

        public void OnSubmitUsername() {
            SubmitUsername(UIInput.current.value);
        }

        void SubmitUsername(string text) {
            _username = text;
        }

        public void OnValueChangeRememberMe() {
            _rememberMe = rememberMe.value;
        }

        public void OnClickRegisterButton() {
            Application.OpenURL("https://game-portal.example/register.html");
        }

        /// <summary>
        /// Entry of the login chain, called from the UI and by auto login.
        /// </summary>
        public void OnClickLoginButton() {
            // An outdated client stops here with the version error, and nothing connects.
            if (CheckGameVersion.instance.outdated) {
                loadingScreen.gameObject.SetActive(false);

                _errorMessage = CheckGameVersion.ERROR_TITLE;
                if (CheckGameVersion.ERROR_MESSAGE != null)
                    _errorMessage += " " + CheckGameVersion.ERROR_MESSAGE;
                return;
            }

            // Subscribed here so a disconnect during login becomes an error message. OnDestroy
            // unsubscribes.
            PlayerIOUtility.OnDisconnectFromRoom += HandleDisconnectedFromRoom;
            Fabric.EventManager.Instance.PostEvent("GUI_Click");
            // These checks read the input widgets, not the cached fields, so an unsubmitted edit
            // still counts.
            if (username.value == string.Empty) {
                _errorMessage = StringTableBase<StringTable>.Instance.GetBody(StringCode.LOGIN_FAIL_USERNAME);
                return;
            }
            if (password.value == string.Empty) {
                _errorMessage = StringTableBase<StringTable>.Instance.GetBody(StringCode.LOGIN_FAIL_PASSWORD);
                return;
            }

            // The widget values overwrite whatever the submit handlers stored.
            SubmitUsername(username.value);
            SubmitPassword(password.value);
            loadingScreen.gameObject.SetActive(true);
            Console.SystemLog("Start Login");
            // The timeout starts before any network work, so it covers the whole chain up to level
            // loading.
            _loginTimeoutCheckTask = TaskRunner.Instance.CreateTask(CheckForTimeOut());
            _loginTimeoutCheckTask.Start();
            MaintenanceMode.Instance.SetInLogin(true, InMaintenanceMode);

            TaskRunner.Instance.Run(LoadConfigDataAndContinueExecution());
        }

        IEnumerator LoadConfigDataAndContinueExecution() {
            // The callback's success flag decides whether connecting happens at all.
            yield return ClientConfigData.Load( (success) => {
                _errorLogReady = success;
            });

            if (_errorLogReady) {
                // OnLoginSuccess continues the chain, and OnLoginFail queues the error text.
                PlayerIOUtility.Instance.Connect(_username, _password, OnLoginSuccess,OnLoginFail);
            } else {
                _errorMessage = "Failed to load config data";
            }
        }

        IEnumerator CheckForTimeOut() {
            // If nothing stops the task within 90 seconds, the message appends the current
            // loading-screen text as the stage, showing which step hung.
            yield return WaitCache.GetWait(90f);
            _errorMessage = String.Format("Timed out while logging in.\nLogin took too long (over {0}s).\nStage: ", 90f) + loadingScreen.text;
        }

        public void OnClickRecoverPassword() {
            // Uses the name in the field, and a failure goes through OnLoginFail like a login
            // error.
            SubmitUsername(username.value);
            loadingScreen.gameObject.SetActive(true);
            PlayerIOUtility.Instance.RecoverPassword(_username, OnRecoverSuccess, OnLoginFail);
        }

        void OnRecoverSuccess() {
            loadingScreen.gameObject.SetActive(false);
            // The confirmation dialog opens directly rather than through _errorMessage.
            GenericErrorData errorData = new GenericErrorData
                ("Email sent ", RegistrationErrors.EmailSent, "OK", () => {
                    errorDialog.Close();
                });
            errorDialog.Open(errorData);
        }

        void OnLoginSuccess(PlayerIOClient.Client client) {
            // Clean up old cache
            try {
                // Any exception in the folder work is only logged, and the login goes on.
                var hintCachePath = Application.dataPath + "/../HintCache";
                var lobbyCachePath = Application.dataPath + "/../LobbyCache";

                var croppedExecutablePath = Application.dataPath + "/../Data";
                var lobbyCachePathNew = Application.dataPath + "/../Data/LobbyCache";

                // MOVE (recreate): Data folder
                if (!Directory.Exists(croppedExecutablePath)) {
                    DirectoryUtil.CreateDirectoryAndLog(croppedExecutablePath);
                }

                if (Directory.Exists(hintCachePath)) {
                    DirectoryUtil.DeleteAndLog(hintCachePath, true);
                }

                // CLEAN: cleanup hintcache because it's a duplicate of LobbyCache
                if (Directory.Exists(hintCachePath)) {
                    DirectoryUtil.DeleteAndLog(hintCachePath, true);
                }

                // MOVE: Cached lobby hints
                if (Directory.Exists(lobbyCachePath)) {

                    // Move the folder
                    if (!Directory.Exists(lobbyCachePathNew)) {
                        DirectoryUtil.MoveAndLog(lobbyCachePath, lobbyCachePathNew);
                        
                    }
                    else
                    {
                        // An existing target is deleted first, so the old LobbyCache can be moved
                        // into its place.
                        DirectoryUtil.DeleteAndLog(lobbyCachePathNew, true);
                        DirectoryUtil.MoveAndLog(lobbyCachePath, lobbyCachePathNew);

                    }
                }
            } catch (Exception e) {
                Console.SystemLog(e.ToString());
            }

            // Credentials are saved only for manual logins, so auto-login values stay out of
            // settings.
            if (_autoLogin == false) {
                if (_rememberMe) {
                    // Remember-me stores flag 1 with the encrypted name and password.
                    PersistentSettings.Current.Login.RememberMe = 1;
                    PersistentSettings.Current.Login.NameKey = StringEncUtil.Encrypt(_username);
                    PersistentSettings.Current.Login.PassKey = StringEncUtil.Encrypt(_password);
                } else {
                    // Otherwise the flag is 0 and the password key holds an encrypted empty
                    // string. The name key keeps its last value.
                    PersistentSettings.Current.Login.RememberMe = 0;
                    PersistentSettings.Current.Login.PassKey = StringEncUtil.Encrypt("");
                }
                try {
                    // A save failure is only logged and the login continues.
                    PersistentSettings.Save();
                } catch (System.Exception e) {
                    Debug.LogException(e);
                }
            } else {
                Console.SystemLog("AUTO LOGIN");
            }

            AnalyticsEvent.BI_OnClickLoginButton(_username);
            Console.SystemLog("Login Successful");
            OnConnected(client);
        }

        IEnumerator GatherAuthInfo() {
            yield return WaitCache.WaitForEndOfFrame();
        }

        void OnConnected(PlayerIOClient.Client client) {
            // The loading text also serves as the stage name in the timeout message.
            loadingScreen.text = (StringTableBase<StringTable>.Instance.GetBody(StringCode.LOGIN_CHECK_GAME_VERSION));
            // On success the build number goes to OnClientVersionVerified. On failure the title,
            // plus the body when present, becomes the error.
            CheckGameVersion.instance.CheckLatestBuild(client,
                (version) => {
                    Console.SystemLog("Game Version Checked");
                    OnClientVersionVerified(version);
                },
                (title, body) => {
                    loadingScreen.gameObject.SetActive(false);

                    _errorMessage = title;
                    if (body != null)
                        _errorMessage += " " + body;
                    _connection = null;
                }
            );
        }

        void OnClientVersionVerified(int version) {
            AnalyticsEvent.SetCurrentBuild(version.ToString());
            // The analytics object is enabled only once the build is known.
            gameAnalytics.SetActive(true);

            Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIMenuOpen));
            loadingScreen.text = StringTableBase<StringTable>.Instance.GetBody(StringCode.JOINING_ROBOCRAFT);

            // The maintenance query is sent from the connection callback. A throw while sending
            // and a query error both become error messages.
            PlayerIOUtility.Instance.QueryWebService(
                (connection) => {
                    try {
                        Console.SystemLog("Check maintenance mode");

                        Message mex    = Message.Create("CheckMaintenanceMode");
                        CheckMaintenanceMode(connection, mex);
                    } catch (Exception e) {
                        _connection    = null;
                        _errorMessage  = "Query webservices failed while checking maintenance " + e.Message;
                    }
                }, (error, retry) => {
                    _connection    = null;
                    _errorMessage  = "Could Not Check Maintenance mode " + error.Message;
                });
        }

        void OnMaintenanceModePassed()
        {
            loadingScreen.text = StringTableBase<StringTable>.Instance.GetBody(StringCode.VALIDATE_USER);

            // The same pattern as the maintenance query, for ValidateUser. It is reached only
            // after a positive maintenance reply.
            PlayerIOUtility.Instance.QueryWebService(
                (connection)=>{
                    try
                    {
                        Console.SystemLog("Validate User after Login");

                        Message mex = Message.Create("ValidateUser");
                        ValidateUser(connection, mex);
                    }
                    catch (Exception e)
                    {
                        _connection = null;
                        _errorMessage = "Query webservices failed while validating user"+e.Message;
                    }
                },(error,retry)=>{
                    _connection = null;
                    _errorMessage = "Could Not Validate user " + error.Message;
            });
        }
        
        void OnLoginError() {
            // The task doesn't exist when an error is queued before the first login click, such as
            // a settings failure in Start.
            if (_loginTimeoutCheckTask != null)
                _loginTimeoutCheckTask.Stop();
        }

        void CheckMaintenanceMode(WebServiceConnection connection, Message mex) {
            _connection = connection;
            // A reply of type CheckMaintenanceMode is routed to OnServiceReturn.
            _connection.AddMessageListener(new[] { "CheckMaintenanceMode" }, OnServiceReturn);
            // A send failure writes its message only when no other error is pending and no dialog
            // is open, so it doesn't replace an earlier message.
            _connection.Send(mex, (e) => {
                _connection = null;
                if (string.IsNullOrEmpty(_errorMessage) && errorDialog.isOpen == false) {
                    _errorMessage = "Maintenance mode check timed out. Reason: " + e.Message;
                }
            });
        }

        void ValidateUser(WebServiceConnection connection, Message mex) {
            _connection = connection;
            // ValidateUser replies go to the same handler, which tells them apart by message type.
            _connection.AddMessageListener(new[] { "ValidateUser" }, OnServiceReturn);

            // add the validation data
            mex.Add(ValidationData.GetData());

            _connection.Send(mex, (e) => {
                _connection = null;
                if (string.IsNullOrEmpty(_errorMessage) && errorDialog.isOpen == false) {
                    _errorMessage = "User validation timed out. Reason: " + e.Message;
                }
            });
        }

        /// <summary>
        /// Dispatches on the reply type, after clearing _connection.
        /// </summary>
        void OnServiceReturn(object obj, Message mex) {
            Console.SystemLog("Login service returned");
            _connection = null;
            switch (mex.Type) {
                case "CheckMaintenanceMode":
                    // Element 0 is the pass flag. On false, element 1 carries the reason, which is
                    // shown in a dialog opened directly with the maintenance flag set.
                    bool maintenancePassed = mex.GetBoolean(0);
                    if (maintenancePassed) {
                        Console.SystemLog("maintenance mode passed");
                        OnMaintenanceModePassed();
                    } else {
                        _isInMaintenance = true;
                        string exitReason = mex.GetString(1);
                        loadingScreen.gameObject.SetActive(false);
                        var errorData = new GenericErrorData
                            ("Maintenance Mode", exitReason, "OK", () => {
                                errorDialog.Close();
                            });
                        errorDialog.Open(errorData);
                    }
                    break;
                case "ValidateUser":
                    Console.SystemLog("User Validated");
                    // Elements 0 to 3 are the join key, the obsolete-cubes flag, and the special
                    // reward title and body, in that order.
                    PlayerIOUtility.Instance.joinKey = mex.GetString(0);
                    ProfileUpdateNotification.removedObsoleteCubes = mex.GetBoolean(1);
                    ProfileUpdateNotification.specialRewardTitle = mex.GetString(2);
                    ProfileUpdateNotification.specialRewardBody = mex.GetString(3);

                    // Handed to the level loader. It hides the loading screen and queues the
                    // service's error body plus any exception message.
                    Action<Svelto.ServiceLayer.ServiceBehaviour> initialGameLoadedFailed = (service) => {
                        loadingScreen.gameObject.SetActive(false);
                        _errorMessage = service.errorBody;
                        if(service.exceptionThrown != null) {
                            Utility.Console.Log(service.exceptionThrown.Message);
                            Utility.Console.Log(service.exceptionThrown.StackTrace);
                            _errorMessage += "\n\rExtra Info: " + service.exceptionThrown.Message;
                        }
                    };

                    // Room creation and leaving login maintenance come before the level load.
                    PlayerIOComms.Instance.CreateMyRoom();
                    MaintenanceMode.Instance.SetInLogin(false, null);

                    // The timeout stops here so level loading can run past 90 seconds without
                    // raising an error.
                    _loginTimeoutCheckTask.Stop();
                    InitialiseAndLoadLevel.StartLoadGame(initialGameLoadedFailed, false, loadingScreen);
                    break;
                case "ServiceError":
                    // Server-side failure text arrives as element 0.
                    _errorMessage = mex.GetString(0);
                    break;
                default:
                    // Any other reply type is reported as a generic validation failure.
                    _errorMessage = "ValidateUser Failed - Unknown problem";
                    break;
            }
        }

        void OnLoginFail(PlayerIOError e) {
            // Only the message is shown, and the stack trace goes to the log.
            _errorMessage = e.Message;
            Console.LogError(e.StackTrace);
        }

        void HandleDisconnectedFromRoom(string errorMsg) {
            // Maintenance shows its own message, so the disconnect text is dropped.
            if(_isInMaintenance || MaintenanceMode.Instance.isMaintenance) {
                //Dont show the default error log, The maintenance will show its own message to the user
                return;
            }

            // For the "receivedBytes == 0" reason, a hint about another running instance is
            // appended.
            if (errorMsg == "receivedBytes == 0")
                errorMsg += "\nCause of this may include, but isn't limited to: [i]Already logged in to this account on a different game instance[/i].";
            _errorMessage = "You have been disconnected from the server.\n" + errorMsg;
        }
        #endregion

        void Update() {
            // Errors set from callbacks are shown here, at most one dialog per frame.
            if (_errorMessage != string.Empty) {
                try
                {
                    Console.LogError("Login Flow Error: " + _errorMessage);
                    // Stops the timeout so it doesn't queue a second error.
                    OnLoginError();
                    loadingScreen.gameObject.SetActive(false);
                    var errorData = new GenericErrorData
                        (StringTableBase<StringTable>.Instance.GetTitle(StringCode.LOGIN_FAIL),
                            (_errorMessage != string.Empty) ? _errorMessage : StringTableBase<StringTable>.Instance.GetBody(StringCode.LOGIN_FAIL),
                            "OK", () => {
                                errorDialog.Close();
                            });
                    errorDialog.Open(errorData);
                    // If showing the dialog throws, the catch leaves the message in place, so the
                    // next Update tries again.
                    _errorMessage = string.Empty;
                }
                catch (Exception e)
                {
                    Console.LogError("Crash login update: " + e.Message);
                    OnLoginError();
                }
                // The error sounds play whether or not the dialog opened.
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIMenuClosed);
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIButtonError, 0.9f);
            }
        }

        void OnDestroy() {
            // Controller should stop on entering InGame, stop changing framerates.
            ToggleUIController.IsRunning = ToggleUIController.Instance != null;
            // The frame rate cap switches to the battle setting as this component is destroyed.
            Application.targetFrameRate = Config.Current.Graphics.BattleMaxFPS;
            // Unsubscribes the handlers added in Awake and on login click.
            LogDispatcher.LogCallback -= OnGenericError;
            LogDispatcher.LogCallbackThreaded -= OnGenericError;
            PlayerIOUtility.OnDisconnectFromRoom -= HandleDisconnectedFromRoom;
        }
    }
}
