using System.Collections.Generic;
using Svelto.IoC;
using Utility;


namespace CustomClasses
{
    internal sealed class ScoreMessageHandlerMultiplayer : IScoreMessageHandler
    {
        [Inject(true)]
        internal IScoreController scoreController { private get; set; }

        Dictionary<byte, ushort> _latestMessageIds = new Dictionary<byte, ushort>();

        public void OnReceiveTargetScore(uint targetScore)
        {
            scoreController.SetTargetScore(targetScore);
        }

        public void OnReceiveScore(NetworkEvents.NetworkDependency dependency)
        {
			// A dependency of another type gives null and throws on the next line.
			TeamScoreDependency _tmp = dependency as TeamScoreDependency;
            // Team ids are truncated to a byte, so ids 0 and 256 share one slot.
            byte _teamRef = (byte)_tmp.teamId;
            // Drops score messages older than the newest seen for each team. ushort.MaxValue
            // always passes and becomes the new latest value, after which the next id is accepted
            // so the counter can wrap to 0.
            if (!_latestMessageIds.ContainsKey(_teamRef) ||
                _latestMessageIds[_teamRef] < _tmp.msgId ||
                _latestMessageIds[_teamRef] == ushort.MaxValue ||
                _tmp.msgId == ushort.MaxValue)
            {
                scoreController.SetTeamScore(_tmp.teamId, _tmp.score);
                _latestMessageIds[_teamRef] = _tmp.msgId;
            }
            else
            {
                Console.LogWarning($"got team score state from the past. received: {_tmp.msgId}, latest is {_latestMessageIds[_teamRef]} for team [{_teamRef}]");
            }
        }
    }
}
