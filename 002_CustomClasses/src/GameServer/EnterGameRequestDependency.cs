/*
 * Carries what a game server needs to enter a game: the mode, boss id, player list and game id,
 * all set through the constructor.
 */
using LobbyServiceLayer;
using System.Collections.Generic;

namespace GameServer
{
    class EnterGameRequestDependency
    {
        public GameModeType gameModeType;
        public string bossId = string.Empty;
        /// <summary>
        /// The constructor does not set this, so it stays empty unless assigned afterwards.
        /// </summary>
        public string megaBossId = string.Empty;
        public string gameGuid { get; private set; }
        public List<PlayerDataDependency> playersInGame;
        public EnterGameRequestDependency(GameModeType _gameModeType, string _bossId, List<PlayerDataDependency> _playersInGame, string _gameGuid)
        {
            this.gameModeType = _gameModeType;
            this.bossId = _bossId;
            this.playersInGame = _playersInGame;
            this.gameGuid = _gameGuid;
        }
    }
}
