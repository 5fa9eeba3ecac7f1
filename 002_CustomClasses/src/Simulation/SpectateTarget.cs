using System;

namespace Simulation
{
    /// <summary>
    /// The player the camera follows: the local player while alive, someone else while
    /// spectating.
    /// </summary>
    internal sealed class SpectateTarget
    {
        public event Action<int> spectateTargetChanged = delegate { };

        public int spectatedPlayerId { get; private set; }

        public SpectateTarget()
        {
            spectatedPlayerId = -1;
        }

        public void SetTarget(int playerId)
        {
            if (spectatedPlayerId == playerId)
                return;

            spectatedPlayerId = playerId;
            spectateTargetChanged(playerId);
        }

        /// <summary>
        /// A spectate target stands for the id of the player it follows.
        /// </summary>
        public static implicit operator int(SpectateTarget target)
        {
            return target.spectatedPlayerId;
        }
    }
}
