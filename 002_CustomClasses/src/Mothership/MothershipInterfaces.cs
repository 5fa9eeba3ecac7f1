/*
 * Mothership contracts for robot ranking, robot tier and the player's wallet, plus the kinds of
 * social invite event. Results mostly arrive through listener actions registered and removed in
 * pairs, or through callback parameters, rather than as return values.
 */
using System;

namespace Mothership
{
    internal interface IRobotRanking
    {
        void AddCurrentRankingChangedListener(Action<float, uint> action);
        void RemoveCurrentRankingChangedListener(Action<float, uint> action);
        /// <summary>
        /// Gives both results through out parameters, the ranking as float and the CPU as uint,
        /// matching the Action&lt;float, uint&gt; listener signature.
        /// </summary>
        void GetRobotRankingWithCube(CubeTypeID cubeId, out float newRanking, out uint newCPU);
        void CalculateRobotRanking();
    }

    internal interface IRobotTier
    {
        uint currentTier { get; }
        void RegisterOnRobotTierChanged(Action<uint> action);
        void UnregisterOnRobotTierChanged(Action<uint> action);
        void RegisterOnRobotTierLimiterChanged(Action<bool> action);
        void UnregisterOnRobotTierLimiterChanged(Action<bool> action);
        void WillCubePlacementMakeMegabot(CubeTypeID cubeId, Action<bool> isMegabot);
        void GetMegabotBattleStatus(Action<bool, bool> isMegabot);
        bool CurrentTierLoaded();
        string GetRobotTierStringShort();
        void IsMegabot(Action<bool> isMegabot);
        /// <summary>
        /// IsMegabot is overloaded: one form takes an explicit tier and the other none, and both
        /// answer through the callback.
        /// </summary>
        void IsMegabot(uint tier, Action<bool> isMegabot);
    }

    public interface IWallet
    {
        void AddWalletChangedListener(Action<uint, uint> refreshFunction);
        void RemoveWalletChangedListener(Action<uint, uint> refreshFunction);
        void AddBalance(Balance balance);
        void SetBalance(Balance balance);
        void SetRPBalance(uint balanceRP);
        void RefreshBalance(Action onSuccess);
        void RefreshBalance();
    }

    internal enum MothershipEventType
    {
        FriendInvite = 0,
        PlatoonInvite = 1,
    }
}
