/*
 * Keeps a cached boss-battle tier for the player, or for their whole platoon, and counts the
 * requests still pending. GetBossBattleTier looks up the platoon, then either answers from the
 * cache or asks the service for a fresh tier. Being in a platoon, a ranking change or a failed
 * load each send the next lookup to the service. Ranking and tier-lock listeners are attached on
 * framework initialization and removed on destruction.
 */
using System;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;
using Framework.Tick;
using SocialServiceLayer;

namespace Mothership
{
    sealed class BossBattle : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization
    {
        [Inject]
        internal IServiceRequestFactory serviceFactory { private get; set; }
        [Inject]
        internal IRobotRanking robotRanking { private get; set; }
        [Inject]
        internal ChallengeBattleAvailability challengeAvailability { private get; set; }
        [Inject]
        internal SocialServiceLayer.ISocialRequestFactory socialRequestFactory { private get; set; }
        [Inject]
        internal DesiredGameMode desiredGameMode { private get; set; }

        /// <summary>
        /// Starts true, so the first lookup always goes to the service; _bossBattleTier stays
        /// uint.MaxValue until a load succeeds.
        /// </summary>
        bool _bossBattleTierRequiresRefresh = true;
        uint _bossBattleTier = uint.MaxValue;
        int _bossBattleUpdatesPending = 0;

        public uint bossBattleTier { get { return _bossBattleTier; } }

        public bool bossBattleTierLoaded { get { return _bossBattleTierRequiresRefresh == false; } }

        public bool bossBattleUpdatesPending { get { return _bossBattleUpdatesPending > 0; } }

        public void OnFrameworkInitialized()
        {
            challengeAvailability.onTierLockChanged += OnTierLockChanged;
            robotRanking.AddCurrentRankingChangedListener(OnRankingChanged);
        }

        public void OnFrameworkDestroyed()
        {
            challengeAvailability.onTierLockChanged -= OnTierLockChanged;
            robotRanking.RemoveCurrentRankingChangedListener(OnRankingChanged);
        }

        public void GetBossBattleTier()
        {
            // Counts the updates in flight from the call on, since the lobby search waits for none
            // to be pending. Each answer, cached, loaded or failed, decrements it.
            _bossBattleUpdatesPending++;
            GetPlatoonData(platoon =>
            {
                // Being in a platoon bypasses the cache, so the tier is fetched again on every
                // call while in a platoon.
                if (platoon.isInPlatoon)
                {
                    _bossBattleTierRequiresRefresh = true;
                }

                if (_bossBattleTierRequiresRefresh)
                {
                    RequestBossBattleTier();
                }
                else
                {
                    // The cached path also goes through OnBossBattleTierLoaded, so the pending
                    // count drops just as it does for a service answer.
                    OnBossBattleTierLoaded(_bossBattleTier);
                }
            });
        }

        private void GetPlatoonData(Action<Platoon> onGetData)
        {
            IGetPlatoonDataRequest request = socialRequestFactory.Create<IGetPlatoonDataRequest>();
            request.SetAnswer(new ServiceAnswer<Platoon>(onGetData, ErrorWindow.ShowStandardErrorWindow));
            request.Execute();
        }

        void OnRankingChanged(float ranking, uint cpu)
        {
            _bossBattleTierRequiresRefresh = true;
        }

        private void OnTierLockChanged()
        {
            // Falls back to normal battles only when boss mode is chosen and the challenge tier is
            // now locked.
            if (!challengeAvailability.GetIsTierUnlocked() && desiredGameMode.desiredMode == GameModeType.Boss)
                desiredGameMode.desiredMode = GameModeType.Normal;
        }

        void RequestBossBattleTier()
        {
            // Fetches the platoon data again, then sends the caller's user id first, followed by
            // the names of the other platoon members.
            GetPlatoonData(platoon =>
            {
                List<string> names = new List<string>() { PlayerIOUtility.Instance.client.ConnectUserId };
                if (platoon.isInPlatoon)
                {
                    names.AddRange(platoon.GetOtherPlayerNames());
                }

                IGetBossBattleTierRequest request = serviceFactory.Create<IGetBossBattleTierRequest, List<string>>(names);
                request.SetAnswer(new ServiceAnswer<uint>(OnBossBattleTierLoaded, OnLoadFailed));
                request.Execute();
            });
        }

        void OnBossBattleTierLoaded(uint bossBattleTier)
        {
            _bossBattleTier = bossBattleTier;
            _bossBattleUpdatesPending--;
            _bossBattleTierRequiresRefresh = false;
        }

        void OnLoadFailed(ServiceBehaviour behaviour)
        {
            // A failed load marks the cache stale and still decrements, so the failed request
            // stops counting as pending.
            _bossBattleTierRequiresRefresh = true;
            _bossBattleUpdatesPending--;
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }
    }
}
