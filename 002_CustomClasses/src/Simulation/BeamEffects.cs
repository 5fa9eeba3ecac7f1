/*
 * Holds, as a serializable set of public fields, the prefab references for a beam's visuals and
 * the names of its audio cues, with no behaviour of its own. Prefab fields come in pairs with and
 * without an _E suffix. Every audio field starts with a default name, which an assigned value
 * replaces.
 */
namespace Simulation
{
    /// <summary>
    /// Defines the visual and audio effects attached to a beam
    /// </summary>
    [System.Serializable]
    public sealed class BeamEffects
    {    
        #region Beam Effects

        /// <summary>
        /// Prefab fields have no initializer, so each stays null until it is assigned, and code
        /// reading them gets null for an unset effect.
        /// </summary>
        public UnityEngine.GameObject              BeamPrefab;
        public UnityEngine.GameObject            BeamPrefab_E;
        public UnityEngine.GameObject     SuccessfulImpactPrefab;
        public UnityEngine.GameObject   SuccessfulImpactPrefab_E;
        public UnityEngine.GameObject       SuccessfulHealPrefab;
        public UnityEngine.GameObject     SuccessfulHealPrefab_E;
        public UnityEngine.GameObject                ImpactDust;
        public UnityEngine.GameObject                  HitSelf;
        public UnityEngine.GameObject        MuzzleFlashPrefab;
        public UnityEngine.GameObject      MuzzleFlashPrefab_E;
        public UnityEngine.GameObject  MuzzleFlashAttackPrefab;
        public UnityEngine.GameObject MuzzleFlashAttackPrefab_E;

        #endregion

        #region Audio Effects

        public string       LaserStart = "NanoDisruptor_LaserStart";
        public string        LaserLoop = "NanoDisruptor_LaserLoop";
        public string         LaserEnd = "NanoDisruptor_LaserEnd";

        public string  DisruptorStart = "NanoDisruptor_DisruptorStart_T6";
        public string   DisruptorLoop = "NanoDisruptor_DisruptorLoop_T6";
        public string    DisruptorEnd = "NanoDisruptor_DisruptorEnd_T6";

        public string    AudioHitGround = "NanoDisruptor_LaserGroundHit";
        public string AudioHitFusionShield = "FusionShield_Hit_Loop";

        #endregion
    }
}
