/*
 * Feeds the friends leaderboard view and the league leaderboard event from the player's robot
 * tier. Garage events register a one-shot robot-tier listener. When the tier changes, the listener
 * loads the league for that tier and raises it through OnChangedLeaderboard; it also requests the
 * friends leaderboard for tiers 2 to 11, while other tiers show the view as locked. Paging signals
 * move the requested tier one step at a time and are blocked while a request is loading. An answer
 * for a tier other than the latest requested one is discarded and that tier is requested again.
 * Friends-list and online-status events are attached after the first kept answer and detached in
 * OnFrameworkDestroyed.
 */
using System;
using Svelto.IoC;
using Svelto.Context;
using UnityEngine;

namespace Mothership
{
    internal sealed class LeaderboardPresenter : IWaitForFrameworkDestruction, IInitialize
    {
        #region View Interface
        /// <summary>
        /// Raised with the league answer on each handled robot tier change. It starts with an empty
        /// delegate so it can be raised without a null check.
        /// </summary>
        public event Action<LeaderboardPlayerIndexServiceAnswer> OnChangedLeaderboard = delegate { };
        #endregion
        /// <summary>
        /// Only garage events are attached here; the robot tier listener is attached later, from
        /// the garage handlers.
        /// </summary>
        public void                                           OnDependenciesInjected()                     { garage.OnInitialMachineBuilt          += HandleOnInitialMachineBuilt;
                                                                                                             garage.OnGarageSlotDataUpdated       += HandleOnGarageSlotDataUpdated; }
        public void                                       OnFrameworkDestroyed()                           { garage.OnInitialMachineBuilt          -= HandleOnInitialMachineBuilt;
                                                                                                             garage.OnGarageSlotDataUpdated       -= HandleOnGarageSlotDataUpdated;
                                                                                                             robotTier.UnregisterOnRobotTierChanged  (HandleOnRobotTierChanged);
                                                                                                             // Friends events are detached only if
                                                                                                             // OnLoadFriendsScores attached them, and the flag is
                                                                                                             // cleared so a second call does nothing more.
                                                                                                             if (_attachedToFriendsEvents)
                                                                                                             { friendsManager.OnFriendsListChange             -= new Action(HandleOnFriendsListChange);
                                                                                                                 friendsManager.OnFriendsOnLineStatusChanged  -= HandleOnFriendsOnLineStatusChanged;
                                                                                                                 _attachedToFriendsEvents = false; } }

        #region Public Methods
        public bool      IsFriendOnLine                              (string playerName)                  { return friendsManager.IsFriendOnLine(playerName);}
        public void      RegisterFriendsLeaderboardView              (FriendsLeaderboardView friendsLeaderboardView)
                                                                                                             { _friendsLeaderboardView = friendsLeaderboardView;
                                                                                                               // The view is set to loading on registration. It is
                                                                                                               // filled right away once a friends answer has
                                                                                                               // arrived or an out-of-range tier was requested;
                                                                                                               // otherwise the pending answer fills it.
                                                                                                               _friendsLeaderboardView.SetLeaderboardAsLoading();
                                                                                                               if (_dataInitialized)
                                                                                                                   UpdateView(_lastRequestedTier, _lastFriendsLeaderboard); }
        /// <summary>
        /// The argument is ignored; whichever view is registered is dropped.
        /// </summary>
        public void      UnregisterFriendsLeaderboardView            (FriendsLeaderboardView friendsLeaderboardView)
                                                                                                             { _friendsLeaderboardView = null; }
        public LeaderboardResponse GetLastFriendsLeaderboard()                                               { return _lastFriendsLeaderboard; }
        #endregion

        #region View Updaters
        void UpdateView(uint tier, LeaderboardResponse friendsLeaderBoardData)
        {
            // Outside 2..11 the view is locked. Inside that range, it is populated only once
            // friends data exists, since a default LeaderboardResponse has null playerScores. The
            // arrow checks are separate: tier 2 both populates and greys the previous arrow, and
            // tier uint.MaxValue both locks and greys the next arrow.
            if (tier < FIRST_LEADERBOARD_TIER || tier > LAST_LEADERBOARD_TIER)
                _friendsLeaderboardView.SetLeaderboardLocked();
            else if (_lastFriendsLeaderboard.playerScores != null)
                _friendsLeaderboardView.Populate(friendsLeaderBoardData);

            if (tier <= FIRST_LEADERBOARD_TIER)
                _friendsLeaderboardView.GreyoutPreviousPageArrow();

            if (tier >= LAST_LEADERBOARD_TIER)
                _friendsLeaderboardView.GreyoutNextPageArrow();
        }
        #endregion

        void RequestFriendsLeaderboard(uint tier)
        {
            // Out-of-range tiers make no request. They still mark the data as initialized, so a
            // view registered later shows the locked state.
            if (tier >= FIRST_LEADERBOARD_TIER && tier <= LAST_LEADERBOARD_TIER)
            {
                if (_friendsLeaderboardView != null)
                    _friendsLeaderboardView.SetLeaderboardAsLoading();

                // _loading blocks the tier paging signals and tier-change requests until
                // OnLoadFriendsScores or OnFailRequest clears it.
                _loading = true;
                leaderboardData.LoadFriendsLeaderboard(tier, OnLoadFriendsScores, OnFailRequest);
            }
            else
            {
                _dataInitialized = true;
                if (_friendsLeaderboardView != null)
                    UpdateView(tier, _lastFriendsLeaderboard);
            }
        }

        #region GUI Signal Handlers
        public void PageUpSignal()
        {
            // Rows are paged only when no other GUI screen is active.
            if (gUIInputController.GetActiveScreen() == GuiScreens.None)
                _friendsLeaderboardView.PageUp();
        }

        public void PageDownSignal()
        {
            if (gUIInputController.GetActiveScreen() == GuiScreens.None)
                _friendsLeaderboardView.PageDown();
        }

        public void PreviousTierSignal()
        {
            // Example: at tier 5 with nothing loading, this requests tier 4; at tier 2 the signal
            // does nothing.
            if (gUIInputController.GetActiveScreen() == GuiScreens.None && !_loading && _lastRequestedTier > FIRST_LEADERBOARD_TIER)
            {
                _lastRequestedTier -= 1;
                RequestFriendsLeaderboard(_lastRequestedTier);
            }
        }

        public void NextTierSignal()
        {
            // Mirrors PreviousTierSignal; tier 11 is the last tier that can be requested.
            if (gUIInputController.GetActiveScreen() == GuiScreens.None && !_loading && _lastRequestedTier < LAST_LEADERBOARD_TIER)
            {
                _lastRequestedTier += 1;
                RequestFriendsLeaderboard(_lastRequestedTier);
            }
        }
        #endregion

        #region Event Handlers
        void HandleOnLastBattleScoreLoaded()
        {
            if (!_registeredRobotTierChangeEvent)
            {
                _registeredRobotTierChangeEvent = true;
                robotTier.RegisterOnRobotTierChanged  (HandleOnRobotTierChanged);
            }
        }

        void HandleOnInitialMachineBuilt()
        {
            // The flag keeps the tier listener from being registered twice when several garage
            // events fire before a tier change.
            if (!_registeredRobotTierChangeEvent)
            {
                _registeredRobotTierChangeEvent = true;
                robotTier.RegisterOnRobotTierChanged  (HandleOnRobotTierChanged);
            }
        }

        void HandleOnRobotTierChanged(uint newtier)
        {
            // The listener removes itself after one change; a later garage event registers it
            // again.
            _registeredRobotTierChangeEvent = false;
            robotTier.UnregisterOnRobotTierChanged(HandleOnRobotTierChanged);
            // The league load runs on each handled tier change, including tiers outside the
            // friends leaderboard range.
            leaderboardData.LoadLeague(newtier, answer => OnChangedLeaderboard(answer));

            // If a friends request is still loading, the new tier is not requested and
            // _lastRequestedTier keeps its old value. Because _lastRequestedTier starts at
            // uint.MaxValue, the first real tier always differs and triggers a request.
            if (_lastRequestedTier != newtier && !_loading)
            {
                _lastRequestedTier = newtier;
                RequestFriendsLeaderboard(_lastRequestedTier);
            }
        }

        void HandleOnFriendsOnLineStatusChanged()
        {
            // Skipped while the view is locked. Otherwise every player in the last response gets
            // their current online state.
            if (_friendsLeaderboardView != null && !_friendsLeaderboardView.IsLocked())
            {
                foreach (LeaderboardResponse.PlayerScore p in _lastFriendsLeaderboard.playerScores)
                    _friendsLeaderboardView.UpdateOnLineStatus(p.user, friendsManager.IsFriendOnLine(p.user));
            }
        }

        void HandleOnGarageSlotDataUpdated()
        {
            if (!_registeredRobotTierChangeEvent)
            {
                _registeredRobotTierChangeEvent = true;
                robotTier.RegisterOnRobotTierChanged(HandleOnRobotTierChanged);
            }
        }

        /// <summary>
        /// Re-requests the current tier even while a request is loading; OnLoadFriendsScores drops
        /// answers for other tiers.
        /// </summary>
        void HandleOnFriendsListChange()
        {
            // refresh friends leaderboard request
            RequestFriendsLeaderboard(_lastRequestedTier);
        }
        #endregion

        #region Service callbacks
        void OnLoadFriendsScores(LeaderboardFriendScoresServiceAnswer friendsLeaderboardAnswer, string[] friends)
        {
            _loading = false;
            _dataInitialized = true;
            // Any answer clears _loading, but only an answer for the latest requested tier is
            // kept. A stale answer triggers a fresh request for _lastRequestedTier.
            if(friendsLeaderboardAnswer.tier == _lastRequestedTier)
            {
                // The tier label comes from _lastRequestedTier, which equals the answer's tier on
                // this branch.
                _lastFriendsLeaderboard = new LeaderboardResponse(friendsLeaderboardAnswer, friends, MyName(), RobotTier.GetRobotTierString(_lastRequestedTier));

                // Attached once, on the first kept answer, so list and status changes are followed
                // only once there is data to refresh.
                if (!_attachedToFriendsEvents)
                {
                    friendsManager.OnFriendsListChange += HandleOnFriendsListChange;
                    friendsManager.OnFriendsOnLineStatusChanged += HandleOnFriendsOnLineStatusChanged;
                    _attachedToFriendsEvents = true;
                }

                if (_friendsLeaderboardView != null)
                    UpdateView(_lastRequestedTier, _lastFriendsLeaderboard);
            }
            else
            {
                RequestFriendsLeaderboard(_lastRequestedTier);
            }
        }

        void OnFailRequest(Svelto.ServiceLayer.ServiceBehaviour behaviour)
        {
            _loading = false;
            // A failure leaves _lastFriendsLeaderboard and the view as they were.
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }

        string MyName()
        {
            return PlayerIOUtility.Instance.MyPlayerName;
        }
        #endregion

        #region External dependencies
        [Inject(true)] public LeaderboardData leaderboardData                                                { private get; set; }
        [Inject(true)] public IRobotTier robotTier                                                           { private get; set; }
        [Inject(true)] internal GaragePresenter garage                                                       { private get; set; }
        [Inject(true)] internal FriendManager friendsManager                                                 { private get; set; }
        [Inject(true)] internal LastBattleScoreController lastBattleScoreController                          { private get; set; }
        [Inject(true)] internal GUIInputController gUIInputController                                        { private get; set; }
        #endregion

        #region Private members
        FriendsLeaderboardView _friendsLeaderboardView;
        LeaderboardResponse _lastFriendsLeaderboard;
        bool _loading = false;
        /// <summary>
        /// uint.MaxValue lies beyond every leaderboard tier, so the first tier change always counts
        /// as new.
        /// </summary>
        uint _lastRequestedTier = uint.MaxValue;
        bool _attachedToFriendsEvents = false;
        bool _registeredRobotTierChangeEvent = false;
        bool _dataInitialized = false;

        /// <summary>
        /// Inclusive bounds of the tiers that have a friends leaderboard.
        /// </summary>
        const int FIRST_LEADERBOARD_TIER = 2;
        const int LAST_LEADERBOARD_TIER = 11;
        #endregion
    }

    /// <summary>
    /// Holds the friends' scores plus the player's own, sorted for display, together with the
    /// player's position in the sorted array.
    /// </summary>
    internal struct LeaderboardResponse
    {
        public uint tier;
        public uint playerIndexInList;
        public PlayerScore[] playerScores;
        public string tierLabel;

        /// <summary>
        /// The service scores must hold one entry per friend, in the same order, followed by the
        /// player's score last. Example: friends [a, b] with scores [300, 500, 400] give a 300, b
        /// 500 and the player 400. Sorted, this is b, player, a, so playerIndexInList is 1.
        /// </summary>
        public LeaderboardResponse(LeaderboardFriendScoresServiceAnswer serviceAnswer, string[] friends, string user, string _tierLabel)
        {
            this.tier = serviceAnswer.tier;
            this.tierLabel = _tierLabel;

            var scores = serviceAnswer.playerScores;

            System.Collections.Generic.List<LeaderboardResponse.PlayerScore> scoreList
                = new System.Collections.Generic.List<LeaderboardResponse.PlayerScore>();

            for (int i = 0; i < friends.Length; ++i)
                scoreList.Add(new PlayerScore(friends[i], scores[i]));

            scoreList.Add(new PlayerScore(user, scores[scores.Count - 1]));

            scoreList.Sort(delegate (PlayerScore a, PlayerScore b)
            {
                // Higher scores come first; equal scores are ordered by user name ascending.
                int res = b.score.CompareTo(a.score);
                if (res == 0)
                    return a.user.CompareTo(b.user);

                return res;
            });
           
            // The player was added above, so the index is always found. If a friend has the same
            // name, the first matching entry in sorted order is returned.
            playerIndexInList = (uint)scoreList.FindIndex(s => s.user == user);
            playerScores = scoreList.ToArray();
        }

        internal struct PlayerScore
        {
            public string user;
            public uint score;
          
            public PlayerScore(string user, uint score)
            {
                this.user = user;
                this.score = score;
            }
        }
    }
}
