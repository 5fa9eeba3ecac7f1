/*
 * Asks the server whether the current machine is valid. When it is not, an error window is shown
 * whose text depends on the returned reason code and bay number. The file also holds the command
 * that starts a single-player planet. That command waits until RoboData has a full snapshot and
 * then saves. It resets the lobby client to one local player built from the snapshot and the
 * loaded machine, submits that player as the expected list, and runs the world switch for the
 * robot's tier.
 */
using Svelto.IoC;
using Svelto.ServiceLayer;

namespace Mothership
{
    internal sealed class RobotValidator
    {
        [Inject(true)]
        public IServiceRequestFactory serviceFactory { private get; set; }

        /// <summary>
        /// Contacts server and ask it to check if our current machine is valid
        /// </summary>
        public void ValidateRobot(System.Action onSuccess, System.Action onFail = null)
        {
            // A server answer goes to OnValidateReturn along with the caller's callbacks. A
            // service failure only shows the standard error window, and neither onSuccess nor
            // onFail runs.
            var serviceRequest = serviceFactory.Create<IValidateCurrentMachineRequest>();
            serviceRequest.SetAnswer(new ServiceAnswer<ValidateCurrentMachineData>(
                    (data) =>
                    {
                        OnValidateReturn(data, onSuccess, onFail);
                    },
                    OnValidateFail
                ));
            serviceRequest.Execute();
        }

        void OnValidateReturn(ValidateCurrentMachineData data, System.Action onSuccess, System.Action onFail)
        {
            if (data.valid)
            {
                onSuccess();
                return;
            }

            // onFail is optional and runs before the invalid-robot window is shown.
            if (onFail != null)
            {
                onFail();
            }

            OnInValidRobot(data.invalidBayNum, data.reason);
        }

        void OnValidateFail(ServiceBehaviour serviceBehaviour)
        {
            ErrorWindow.ShowStandardErrorWindow(serviceBehaviour);
        }

        void OnInValidRobot(int bayNum, int reason)
        {
            string errorTitle, errorBody;

            // These three reason codes share one generic title. The body differs when the cached
            // alternative machine data exists and has its system enabled.
            if (reason == -1 || reason == 165 || reason == 182)
            {
                errorTitle = StringTableBase<StringTable>.Instance.GetTitle(StringCode.CANNOT_PLAY_INVALID_ROBOT);
                if (Services.Web.Internal.CacheDTO.altMachineData != null && Services.Web.Internal.CacheDTO.altMachineData.systemEnabled)
                {
                    errorBody = StringTableBase<StringTable>.Instance.GetBody(StringCode.CANNOT_PLAY_INVALID_ROBOT_MULTI);
                }
                else
                {
                    errorBody = StringTableBase<StringTable>.Instance.GetBody(StringCode.CANNOT_PLAY_INVALID_ROBOT);
                }
            }
            else
            {
                //NOTE: We're reusing error codes that are already used by the server to make sure they match battle win
                errorTitle = StringTableBase<StringTable>.Instance.GetTitle((StringCode)reason);
                // Any other reason is cast straight to a StringCode, and the title and body are
                // looked up under that code.
                errorBody = StringTableBase<StringTable>.Instance.GetBody((StringCode)reason);
            }

            // The "[BAY]" placeholder in the body is replaced with the invalid bay number. The
            // action attached to OK is empty.
            ErrorWindow.ShowErrorWindow(new GenericErrorData(errorTitle, errorBody.Replace("[BAY]", bayNum.ToString()), "OK", () => { }));
        }
    }

    internal sealed class SwitchToSinglePlayerPlanetCommand : Svelto.Command.ICommand
    {
        [Inject(true)]
        public RoboData roboData { private get; set; }

        [Inject(true)]
        public IServiceRequestFactory serviceFactory { private get; set; }

        [Inject(true)]
        public AutoSaveController autoSave { private get; set; }

        [Inject(true)]
        public LobbyServiceLayer.ILobbyRequestFactory lobbyServiceFactory { private get; set; }

        [Inject(true)]
        public WeaponTypeEditModeCount weaponType { private get; set; }

        WorldSwitching _worldSwitching;
        /// <summary>
        /// This dictionary is static and cleared on each run, so after a run it holds just the
        /// local player. Its keys are upper-cased player names.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, LobbyServiceLayer.PlayerDataDependency> _expectedPlayersDict = new System.Collections.Generic.Dictionary<string, LobbyServiceLayer.PlayerDataDependency>();

        public SwitchToSinglePlayerPlanetCommand(WorldSwitching worldSwitching)
        {
            _worldSwitching = worldSwitching;
        }

        public void Execute()
        {
            SetupPlayerData();
        }

        void SetupPlayerData()
        {
            // The whole sequence waits until RoboData holds the tier, level, ranking, slot and
            // name. That is why the Get calls below ignore their success flags.
            roboData.RunWhenReady = () =>
            {
                autoSave.SaveNow(() =>
                {
                    LobbyClientUnity.ClearPlayers();
                    LobbyClientUnity.OnGameStart();
                    LobbyClientUnity.OnSingleplayerGameStart();

                    var loadMachineRequest = serviceFactory.Create<ILoadCurrentMachineRequest>();
                    loadMachineRequest.SetAnswer(new ServiceAnswer<LoadMachineResult>(
                        result =>
                        {
                            uint garageSlotToUpdate = roboData.GetCurrentGarageSlot();
                            string robotNameToUpdate;
                            roboData.GetLastRobotName(out robotNameToUpdate);
                            uint techPointsTier, level;
                            roboData.GetLevel(out level);
                            roboData.GetTier(out techPointsTier);
                            float rank;
                            roboData.GetRank(out rank);
                            var weaponTypeUsed = weaponType.GetWeaponTypeUsed();
                            var robotClass = roboData.GetLastRobotClass();

                            // The slot is formatted as "D4", zero-padded to four digits, so slot 7
                            // becomes "0007". The compressed robot data comes from the machine
                            // just loaded.
                            var persistentData = new LobbyServiceLayer.PlayerDataDependency(
                                robotNameToUpdate,
                                garageSlotToUpdate.ToString("D" + 4),
                                techPointsTier,
                                rank,
                                weaponTypeUsed,
                                robotClass)
                            { robotData = result.model.GetCompressedRobotData() };

                            LobbyClientUnity.ipAddress = string.Empty;
                            LobbyClientUnity.AddPlayer(persistentData);

                            _expectedPlayersDict.Clear();
                            _expectedPlayersDict[persistentData.playerName.ToUpper()] = persistentData;

                            var submitExpectedPlayersRequest = lobbyServiceFactory.Create<LobbyServiceLayer.ISubmitExpectedPlayersListRequest, System.Collections.Generic.Dictionary<string, LobbyServiceLayer.PlayerDataDependency>>(_expectedPlayersDict);
                            submitExpectedPlayersRequest.Execute();

                            // The world switch runs only after the player has been added and the
                            // expected list submitted. It receives the tier read from RoboData.
                            TaskRunner.Instance.Run(_worldSwitching.SwitchToPlanetSinglePlayer(techPointsTier));
                        },
                        behaviour =>
                        {
                            // A failed machine load shows the standard error window and does not
                            // switch worlds.
                            ErrorWindow.ShowStandardErrorWindow(behaviour);
                        }));
                    loadMachineRequest.Execute();
                });
            };
        }
    }
}
