/*
 * Removes an AI machine once its lifetime runs out, or once it has stayed inside a small sphere
 * for too long. While the mind is not paused, each tick counts down the lifetime and samples the
 * position about once a second into a bounded history. If every sample lies within the respawn
 * distance of the latest one, the history is full and the AI has not been attacked recently, the
 * AI is handed to the AI manager for removal and this component is destroyed.
 */
using System.Collections.Generic;
using Framework.Tick;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public sealed class RemoveAIAfterDelay : MonoBehaviour, ITickable
    {
        [Inject(true)]
        internal AIManager aiManager { private get; set; }

        [Inject(true)]
        internal PlayerAttackedTimeContainer attackedTimes { private get; set; }

        #region AI Config Values

        /// <summary>
        /// Time left before the AI is removed regardless of movement. Paused ticks do not reduce
        /// it.
        /// </summary>
        public float totalLifeTime { private get; set; }

        public float respawnAfterStuck { private get; set; }

        /// <summary>
        /// Squared in Start so it can be compared against sqrMagnitude without a square root; for
        /// example, 5 becomes 25.
        /// </summary>
        public float respawnDistance { private get; set; }

        #endregion

        public AIMind mind { private get; set; }

        /// <summary>
        /// Holds up to (int)respawnAfterStuck positions, oldest first.
        /// </summary>
        private readonly List<Vector3> posHistory = new List<Vector3>();

        private Transform T;
        private float secondCountdown = 1;

        void Start()
        {
            T = transform;
            respawnDistance *= respawnDistance;
        }

        void OnEnable()
        {
            TickBehaviour.Instance.Add(this);
        }

        void OnDisable()
        {
            TickBehaviour.Instance.Remove(this);
        }

        public void Tick(float deltaSec)
        {
            if (mind.isPaused)
            {
                return;
            }

            totalLifeTime -= deltaSec;
            if (totalLifeTime < 0)
            {
                RemoveThisAI();
                return;
            }

            CheckHaveWeMoved(deltaSec);
        }

        /// <summary>
        /// The whole point of the following functions is to check that the machine has been immobile in a small spherical area for long periods, 
        /// we are therefore polling every second.  
        /// </summary>
        void CheckHaveWeMoved(float dT)
        {
            secondCountdown -= dT;

            if (secondCountdown < 0)
            {
                secondCountdown = 1f;
                // Truncated to a whole number of one-second samples; for example, 10.7 keeps 10
                // samples, roughly ten seconds of history.
                int respawnAfter = (int) respawnAfterStuck;

                Vector3 curr = T.position;

                // The position is recorded even when the attack check below ends the test, so the
                // history stays continuous.
                posHistory.Add(curr);
                if (posHistory.Count > respawnAfter)
                {
                    posHistory.RemoveAt(0);
                }

                if (attackedTimes.GetTimePassedSincePlayerWasAttacked(mind.aiIndex) < 15)
                {
                    return;
                }
                
                // The AI cannot be judged stuck until the history is full. If respawnAfter is
                // below 1, the list is emptied on each sample, the loop finds nothing, and the AI
                // is removed on the first sample that passes the attack check.
                if (posHistory.Count < respawnAfter)
                {
                    return;
                }

                foreach (var pos in posHistory)
                {
                    if ((curr - pos).sqrMagnitude > respawnDistance)
                    {
                        return;
                    }
                }

                RemoveThisAI();
            }
        }

        void RemoveThisAI()
        {
            aiManager.RemoveAI(mind);
            // Destroys only this component, which disables it and so removes it from TickBehaviour
            // through OnDisable.
            Destroy(this);
        }
    }
}
