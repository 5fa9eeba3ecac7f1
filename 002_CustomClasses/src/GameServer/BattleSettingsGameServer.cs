/*
 * Holds one battle's settings, written once through Initialize, which also marks the object
 * initialized and decides whether the fusion shield is on.
 */
namespace GameServer
{
    class BattleSettingsGameServer
    {
        public bool IsBossBattle { get; private set; }
        public uint LobbyTier { get; private set; }
        public GameModeType gameModeType { get; private set; }
        public bool isInitialized { get; private set; }

        public bool isFusionShieldEnabled { get; private set; }

        public void Initialize(bool _isBossBattle, uint _lobbyTier, uint _minTierForFusionShield, GameModeType _gameModeType)
        {
            LobbyTier = _lobbyTier;
            IsBossBattle = _isBossBattle;
            gameModeType = _gameModeType;
            isInitialized = true;

            // On when the lobby tier reaches the minimum: tier 3 with minimum 3 gives true, and
            // tier 2 gives false.
            isFusionShieldEnabled = _lobbyTier >= _minTierForFusionShield;
        }
    }
}
