using System;
using System.Collections.Generic;

namespace CustomClasses
{
    /// <summary>
    /// Holds per-team scores and the target score, and notifies listeners on every set, including
    /// sets that leave the value unchanged.
    /// </summary>
    sealed class ScoreController : IScoreController
    {
        uint _targetScore;
        Dictionary<byte, uint> _scoreDict = new Dictionary<byte, uint>();

        #region "Team Score Methods"

        public void SetTeamScore(int teamId, uint score)
        {
            // Ids are keyed as bytes, so ids 256 apart overwrite each other. Listeners still get
            // the original int id.
            _scoreDict[(byte)teamId] = score;
            OnTeamScoreChanged?.Invoke(teamId, score);
        }

        public uint GetTeamScore(int teamId)
        {
            uint _score;
            if (_scoreDict.TryGetValue((byte)teamId, out _score))
            {
                return _score;
            }
            // An unknown team reads as 0, not as an error.
            return 0;
        }

        public void AddListener(TeamScoreChangeEvent a)
        {
            OnTeamScoreChanged += a;
        }

        public void RemoveListener(TeamScoreChangeEvent a)
        {
            OnTeamScoreChanged -= a;
        }

        event TeamScoreChangeEvent OnTeamScoreChanged;

        #endregion "Team Score Methods"
        #region "Target Score Methods"

        public void SetTargetScore(uint targetScore)
        {
            _targetScore = targetScore;
            OnTargetScoreChanged?.Invoke(targetScore);
        }

        public uint GetTargetScore()
        {
            return _targetScore;
        }
        public void AddTargetScoreListener(Action<uint> a)
        {
            OnTargetScoreChanged += a;
        }

        public void RemoveTargetScoreListener(Action<uint> a)
        {
            OnTargetScoreChanged -= a;
        }

        event Action<uint> OnTargetScoreChanged;

        #endregion "Target Score Methods"
    }
}
