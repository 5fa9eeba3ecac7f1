/*
 * Drives the in-battle scoreboard. On framework initialization it builds the scoreboard prefab,
 * adds one row per lobby player and requests the friend list. It also subscribes to the spawn,
 * kill, battle-end, screen-state and machine-switch events. Rows live in _dataDict, keyed by
 * player name. Event handlers and UpdateDependency write kills, stats and friend status into those
 * rows and then call MarkForUpdate so the screen redraws. Player ids from events become names
 * through namesContainer before lookup. Tick polls input every frame to open or close the board.
 * EventSystemSpawner instantiates the event system prefab once its dependencies are injected.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.Simulation.RobotSwitching;
using Framework.ES;
using Framework.Tick;
using LobbyServiceLayer;
using SocialServiceLayer;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

namespace CustomClasses.UI
{
    /// <summary>
    /// The GUI input controller shows and hides this screen through IGUIDisplay's Show and Hide.
    /// ITickable lets Tick poll the scoreboard keys every frame.
    /// </summary>
    class BattleScoreScreenController : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction, IComponent, IGUIDisplay, ITickable
    {
        [Inject(true)]
        private MachineSpawnDispatcher spawnDispatcher { get; set; }

        [Inject(true)]
        private DestructionReporter destructionReporter { get; set; }

        [Inject(true)]
        private BattleEndReporter battleEndReporter { get; set; }

        [Inject(true)]
        private PlayerKillsContainer killsContainer { get; set; }

        [Inject(true)]
        private TotalPlayerNamesContainer namesContainer { get; set; }

        [Inject(true)]
        private GUIInputController gui { get; set; }

        [Inject(true)]
        internal IGameObjectFactory goFactory { private get; set; }

        [Inject(true)]
        internal ISocialRequestFactory socialRequestFactory { private get; set; }

        [Inject(true)]
        public ChatController chatController { private get; set; }

        [Inject(true)]
        internal FriendManager friendsManager { private get; set; }

        [Inject(true)]
        internal MachineSwitchDispatcher machineSwitchDispatch { private get; set; }

        private BattleScoreScreen _screen;

        /// <summary>
        /// Each row is keyed by player name, so names must be unique: Dictionary.Add throws on a
        /// duplicate key.
        /// </summary>
        private Dictionary<string, PlayerBattleScoreData> _dataDict = new Dictionary<string, PlayerBattleScoreData>();

        /// <summary>
        /// HandleBattleEnded clears this flag and nothing in this class sets it back. While it is
        /// false, Tick skips every manual open or close check.
        /// </summary>
        private bool _manualOpenAllowed = true;
        private bool _hasBattleEnded = false;
        /// <summary>
        /// OpenOnGameEnd sets this flag. Tick clears it when Escape closes the board.
        /// </summary>
        private bool _openedOnGameEnd = false;
        /// <summary>
        /// This set stays null until the friend list arrives. ResolveFriendStatus treats null as
        /// "friend features disabled".
        /// </summary>
        private HashSet<string> _friends;
        /// <summary>
        /// Holds names whose invite status is pending or None; those rows show as InviteSent.
        /// </summary>
        private HashSet<string> _friendsInvited;

        public GuiScreens screenType
        {
            get { return GuiScreens.BattleScoreScreen; }
        }

        public TopBarStyle topBarStyle
        {
            get { return TopBarStyle.Default; }
        }

        public ShortCutMode shortCutMode
        {
            get { return ShortCutMode.NoKeyboardInputAllowed; }
        }

        public bool isScreenBlurred
        {
            get { return true; }
        }

        /// <summary>
        /// Hide raises this event after it deactivates the screen.
        /// </summary>
        internal event Action OnHide;

        public void OnFrameworkInitialized()
        {
            GameObject go = goFactory.Build(UIPrefabs.uiScoreboardPrefab);

            _screen = go.GetComponent<BattleScoreScreen>();
            _screen.OnCloseBoard += CloseBoard;
            _screen.OnNewPlayerAdded += HandleNewPlayerAdded;
            _screen.OnFriendInvited += HandleFriendInvite;
            _screen.OnFriendChatStarted += HandleStartFriendChat;

            // The board starts hidden and only becomes visible through Show.
            _screen.SetActive(false);


            var players = LobbyClientUnity.GetPlayersAsList();

            // Scaling is set from the lobby player count before any rows are added.
            _screen.UpdateScaling(players.Count);

            foreach (var p in players)
            {

                PlayerBattleScoreData data = new PlayerBattleScoreData(p.playerName, p.teamId);
                // The friend request is only sent below, so _friends is still null here and every
                // row starts as Disabled until OnFriendListLoaded resolves the rows again.
                ResolveFriendStatus(data);
                // Two lobby players with the same name would throw here.
                _dataDict.Add(p.playerName, data);
                _screen.AddPlayer(p.playerName, data);
            }


            // The friend list loads asynchronously. Success fills the friend sets and failure
            // opens the standard error window.
            IGetFriendListRequest request = socialRequestFactory.Create<IGetFriendListRequest>();
            request.SetAnswer(new ServiceAnswer<IList<Friend>>(OnFriendListLoaded, OnFriendListFailed));
            request.Execute();


            spawnDispatcher.onSpawnedIn += OnPlayerRegistered;
            destructionReporter.OnMachineKilled += HandleMachineKilled;
            battleEndReporter.OnBattleEnded += HandleBattleEnded;

            gui.OnScreenStateChange += OnScreenStateChanged;

            machineSwitchDispatch.onAnySwitchMachine += OnAnyMachineSwitched;
        }

        /// <summary>
        /// Events carry a player id, so it is mapped to the name that keys the rows. The machine id
        /// is narrowed to byte, so only its low 8 bits reach the screen.
        /// </summary>
        private void OnAnyMachineSwitched(int playerId, int machineId)
        {
            var playerName = namesContainer.GetPlayerName(playerId);
            _screen.OnPlayerMachineChanged(playerName, (byte)machineId);
        }

        private void OnScreenStateChanged()
        {

        }

        /// <summary>
        /// The hide is requested through gui, the same path Tick and HandleBattleEnded use, instead
        /// of deactivating _screen here.
        /// </summary>
        private void CloseBoard()
        {
            gui.ChangeScreenState(GuiScreens.BattleScoreScreen, GuiInputType.Hide);
        }

        private void OnConnectToPrivateChat(string friend)
        {
            if (chatController != null)
            {
                var roomName = FriendManager.GetChatRoomName(friend);
                FriendManager._privateChats[friend] = roomName;
                chatController.JoinFriendChat(friend, roomName, true);
                Utility.Console.Log("Supposed to join room: " + roomName + " with " + friend);
            }
            else
            {
                Utility.Console.LogError("Failed to start friend chat: no chat controller.");
            }
        }

        /// <summary>
        /// Splits the list by status: Accepted goes to _friends, InvitePending or None goes to
        /// _friendsInvited. Other statuses land in neither set, so those players resolve to
        /// NotFriend. Every existing row is then resolved again, because rows created before this
        /// point were marked Disabled.
        /// </summary>
        private void OnFriendListLoaded(IList<Friend> friendList)
        {
            _friends = new HashSet<string>();
            _friendsInvited = new HashSet<string>();
            foreach (var friend in friendList)
            {
                if (friend.InviteStatus == FriendInviteStatus.Accepted)
                {
                    _friends.Add(friend.Name);
                } else if (friend.InviteStatus == FriendInviteStatus.InvitePending || friend.InviteStatus == FriendInviteStatus.None)
                {
                    _friendsInvited.Add(friend.Name);
                }
            }

            foreach (KeyValuePair<string, PlayerBattleScoreData> item in _dataDict)
            {
                ResolveFriendStatus(item.Value);
            }

            _screen.MarkForUpdate();
        }

        /// <summary>
        /// The row is marked InviteSent right away, before the server answers. The success callback
        /// and OnInviteError only log, so the row keeps InviteSent whatever the outcome.
        /// </summary>
        private void HandleFriendInvite(string username, PlayerBattleScoreData data)
        {
            IServiceRequest list = socialRequestFactory.Create<IInviteFriendRequest, string>(username).SetAnswer(new ServiceAnswer<IList<Friend>>(
                (friendList) =>
                {
                    OnInviteSent(username);
                },
                OnInviteError
            ));
            list.Execute();

            data.SetFriendStatus(PlayerBattleScoreData.FriendStatus.InviteSent);

            _screen.MarkForUpdate();
        }

        private void HandleStartFriendChat(string username, PlayerBattleScoreData data)
        {
            
        }

        /// <summary>
        /// The checks run in order: null data logs and returns; an unloaded friend list gives
        /// Disabled, even for the local player; then Self, AlreadyFriends, InviteSent and
        /// NotFriend. Example: your own row is Disabled at start and becomes Self once the list
        /// loads.
        /// </summary>
        private void ResolveFriendStatus(PlayerBattleScoreData data)
        {
            if (data == null)
            {
                Utility.Console.LogError("ResolveFriendStatus: data was null!");
                return;
            }
            
            if (_friends == null)
            {
                data.SetFriendStatus(PlayerBattleScoreData.FriendStatus.Disabled);
                return;
            }

            if (data.isMe)
            {
                data.SetFriendStatus(PlayerBattleScoreData.FriendStatus.Self);
                return;
            }


            if (_friends.Contains(data.playerName))
            {
                data.SetFriendStatus(PlayerBattleScoreData.FriendStatus.AlreadyFriends);
            } else if (_friendsInvited.Contains(data.playerName))
            {
                data.SetFriendStatus(PlayerBattleScoreData.FriendStatus.InviteSent);
            } else
            {
                data.SetFriendStatus(PlayerBattleScoreData.FriendStatus.NotFriend);
            }
        }

        /// <summary>
        /// The alternative action becomes a no-op "Cancel" before the standard error window opens.
        /// _friends stays null, so every row remains Disabled.
        /// </summary>
        private void OnFriendListFailed(ServiceBehaviour serviceBehaviour)
        {
            SocialServiceLayer.SocialReasonCode reasonCode = (serviceBehaviour as SocialServiceLayer.SocialServiceBehaviour).ReasonCode;
            serviceBehaviour.SetAlternativeBehaviourAsCancel(() =>
            {
            }, "Cancel");

            ErrorWindow.ShowStandardErrorWindow(serviceBehaviour);
        }

        /// <summary>
        /// This is the only way to show the board after the battle ends, because Tick has stopped
        /// handling the scoreboard keys by then. The flag set here lets Escape in Tick close the
        /// board again.
        /// </summary>
        public void OpenOnGameEnd()
        {
            Utility.Console.Log(string.Format("[{0}] Opened on game end", GetType()));
            _openedOnGameEnd = true;
            gui.ChangeScreenState(GuiScreens.BattleScoreScreen, GuiInputType.Show);
            _screen.ActivateFooter();
        }

        /// <summary>
        /// Stops manual toggling for the rest of the battle and closes the board if it is open.
        /// </summary>
        private void HandleBattleEnded(bool isVictory)
        {
            _manualOpenAllowed = false;
            _hasBattleEnded = true;
            if (IsActive())
            {
                gui.ChangeScreenState(GuiScreens.BattleScoreScreen, GuiInputType.Hide);
            }
        }

        /// <summary>
        /// Raised by the screen when it adds a player row; an open board is closed.
        /// </summary>
        private void HandleNewPlayerAdded()
        {
            if (IsActive())
            {
                gui.ChangeScreenState(GuiScreens.BattleScoreScreen, GuiInputType.Hide);
            }
        }

        /// <summary>
        /// Only the spawn and kill handlers are unsubscribed here.
        /// </summary>
        public void OnFrameworkDestroyed()
        {
            spawnDispatcher.onSpawnedIn -= OnPlayerRegistered;
            destructionReporter.OnMachineKilled -= HandleMachineKilled;
        }

        /// <summary>
        /// The shooter's total is read from killsContainer instead of being incremented, so the row
        /// always mirrors the container's count.
        /// </summary>
        private void HandleMachineKilled(int ownerId, int shooterId)
        {
            int kills = killsContainer.GetPlayerKills(shooterId);
            // A shooter whose name has no row is skipped.
            PlayerBattleScoreData shooterData;
            if (!_dataDict.TryGetValue(namesContainer.GetPlayerName(shooterId), out shooterData))
            {
                return;
            }
            shooterData.kills = kills;
            _screen.MarkForUpdate();
        }

        /// <summary>
        /// A known name only refreshes its kills. An unknown name gets a new row only if it appears
        /// in the lobby player list; otherwise the spawn is ignored.
        /// </summary>
        private void OnPlayerRegistered(SpawnInParamaters data)
        {
            if (_dataDict.ContainsKey(data.playerName))
            {
                int kills = killsContainer.GetPlayerKills(data.playerId);
                // GetDataById looks the row up by id, so namesContainer must map this id to the
                // same name the spawn carried, or the indexer throws.
                GetDataById(data.playerId).kills = kills;
                _screen.MarkForUpdate();
                return;
            }

            foreach (var p in LobbyClientUnity.GetPlayersAsList())
            {
                if (p.playerName == data.playerName)
                {
                    // A late joiner's row is resolved against whatever friend state has loaded so
                    // far.
                    PlayerBattleScoreData data2 = new PlayerBattleScoreData(data.playerName, data.teamId);
                    ResolveFriendStatus(data2);
                    _dataDict.Add(data.playerName, data2);
                    _screen.AddPlayer(data.playerName, data2);
                    int kills2 = killsContainer.GetPlayerKills(data.playerId);
                    data2.kills = kills2;
                    _screen.MarkForUpdate();
                    break;
                }
            }
        }

        internal void UpdateDependency(SyncPlayerBattleScoreDataDependency dep)
        {
            // GetDataById uses the dictionary indexer, so an id with no row throws
            // KeyNotFoundException instead of returning null.
            PlayerBattleScoreData playerData = GetDataById(dep.playerId);
            if (playerData != null)
            {
                playerData.deaths = dep.deaths;
                playerData.assists = dep.assists;
                playerData.healCpu = dep.healCpu;
                playerData.damageCpu = dep.damageCpu;
                playerData.defenseCpu = dep.defenseCpu;
                playerData.protectionCpu = dep.protectionCpu;

                playerData.protoniumCpu = dep.protoniumCpu;
                playerData.towersCapturedOrBaseSegments = dep.towersCapturedOrBaseSegments;

                playerData.scouting = dep.scouting;

                // The objective column depends on the game mode: arena uses protonium, team
                // deathmatch uses tdmPoints, and classic uses towers or base segments. Any other
                // mode keeps the previous objective value.
                if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
                {
                    playerData.objective = dep.protoniumCpu;
                }
                else if (GameModeUtil.IsTeamDeathmatchStyle(WorldSwitching.GetGameModeType()))
                {
                    playerData.objective = dep.tdmPoints;
                }
                else if (GameModeUtil.IsClassicStyle(WorldSwitching.GetGameModeType()))
                {
                    playerData.objective = dep.towersCapturedOrBaseSegments;
                }
                _screen.MarkForUpdate();
            }
        }

        /// <summary>
        /// Resolves id to name, then name to row. It throws when the name has no row.
        /// </summary>
        private PlayerBattleScoreData GetDataById(int id)
        {
            string playerName = namesContainer.GetPlayerName(id);
            return _dataDict[playerName];
        }

        private void OnInviteSent(string playerName)
        {
            Utility.Console.Log("Sent friend invite to player: " + playerName);
        }

        private void OnInviteError(ServiceBehaviour serviceBehaviour)
        {
            // The cast to SocialServiceBehaviour gives access to the reason code that is logged.
            SocialServiceLayer.SocialReasonCode reasonCode = (serviceBehaviour as SocialServiceLayer.SocialServiceBehaviour).ReasonCode;
            Utility.Console.LogError("Failed to invite friend. Reason: " + reasonCode.ToString());
        }

        /// <summary>
        /// Reports Showed only if the screen is really active after SetActive(true).
        /// </summary>
        public GUIShowResult Show()
        {
            _screen.SetActive(true);

            if (_screen != null && IsActive())
                return GUIShowResult.Showed;

            return GUIShowResult.NotShowed;
        }

        /// <summary>
        /// Deactivates the screen, notifies OnHide listeners and returns false.
        /// </summary>
        public bool Hide()
        {
            _screen.SetActive(false);

            if (OnHide != null)
                OnHide();

            return false;
        }

        public bool IsActive()
        {
            return _screen != null && _screen.IsActive();
        }

        /// <summary>
        /// Order matters here. The Escape check comes before the _manualOpenAllowed gate, because
        /// after the battle ends only Escape can close a board opened by OpenOnGameEnd.
        /// </summary>
        public void Tick(float deltaSec)
        {
            if (_screen == null)
            {
                return;
            }

            /*
             * The scoreboard becomes interactable after the game ends, so pressing the
             * toggle key does nothing and we have to manually close it.
             */
            if (_openedOnGameEnd && Input.GetKeyDown(KeyCode.Escape))
            {
                _openedOnGameEnd = false;
                CloseBoard();
            }

            if (!_manualOpenAllowed)
            {
                return;
            }

            bool showInput = InputRemapper.Instance.GetButtonDown(InputActions.QUIT_INPUT_AXIS_NAME);

            if (_hasBattleEnded && IsActive())
            {
                if (showInput || InputRemapper.Instance.GetButtonDown(InputActions.OPEN_SCOREBOARD))
                {
                    gui.ChangeScreenState(GuiScreens.BattleScoreScreen, GuiInputType.Hide);
                }
                return;
            }

            // Releasing the scoreboard key or pressing quit hides the board, so during battle it
            // stays open only while the key is held.
            if ((InputRemapper.Instance.GetButtonUp(InputActions.OPEN_SCOREBOARD) || showInput)
             && IsActive())
            {
                gui.ChangeScreenState(GuiScreens.BattleScoreScreen, GuiInputType.Hide);
            }

            // A key press opens the board only when it is closed and the GUI currently allows all
            // shortcuts.
            if (InputRemapper.Instance.GetButtonDown(InputActions.OPEN_SCOREBOARD)
             && !IsActive() && gui.GetShortCutMode() == ShortCutMode.AllShortCuts)
            {
                gui.ChangeScreenState(GuiScreens.BattleScoreScreen, GuiInputType.Show);
            }
        }
    }

    /// <summary>
    /// Instantiates the event system prefab at the origin once injection completes. If the prefab
    /// is missing it only logs an error.
    /// </summary>
    class EventSystemSpawner : IInitialize
    {
        public void OnDependenciesInjected()
        {
            if (UIPrefabs.eventSystemPrefab != null)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(UIPrefabs.eventSystemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            }
            else
            {
                Debug.LogError("No EventSystem prefab - not spawning.");
            }
        }
    }
}
