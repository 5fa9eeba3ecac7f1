using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Drives the healing beam's visuals: the beam itself, the muzzle flash and one impact effect at
    /// the beam's end, picked by what the beam hits.
    /// </summary>
    public sealed class NanoBeamGfxController : MonoBehaviour
    {
        public BeamEffects Effects { get; set; }

        public float MaxRange
        {
            get { return Gfx.MaxRange; }
            set { Gfx.MaxRange = value; }
        }

        public GameObject AttackingEffect { get; set; }
        public GameObject HealingEffect { get; set; }
        public GameObject HitSelfEffect { get; set; }
        public GameObject DustImpactEffect { get; set; }
        public GameObject ProtoniumEffect { get; set; }
        public GameObject FusionShieldEffect { get; set; }
        public GameObject MuzzleFlash { get; set; }
        public GameObject MuzzleFlashAttack { get; set; }

        NanoBeamGfx _gfx;

        NanoBeamGfx Gfx
        {
            get
            {
                if (_gfx == null)
                    _gfx = GetComponent<NanoBeamGfx>();
                return _gfx;
            }
        }

        internal void StartBeam(Vector3 location, float distance, NanoBeamState state, Vector3 hitNormal)
        {
            Gfx.StartBeam(true, distance, null);
            ShowMuzzleFlash(state);
            ShowImpact(location, state, hitNormal);
        }

        internal void UpdateBeam(Vector3 location, float distance, NanoBeamState state, Vector3 hitNormal, Vector3 forward)
        {
            Gfx.UpdateBeam(location, distance);
            ShowMuzzleFlash(state);
            ShowImpact(location, state, hitNormal);
        }

        public void StopBeam()
        {
            Gfx.StopBeam(true);
            HideEffects();
        }

        public void Deactivate()
        {
            Gfx.StopBeam(false);
            HideEffects();
            gameObject.SetActive(false);
        }

        void ShowMuzzleFlash(NanoBeamState state)
        {
            bool attacking = state.hitSomething && !state.hitAlly && !state.hitSelf;
            SetActive(MuzzleFlashAttack, attacking);
            SetActive(MuzzleFlash, !attacking);
        }

        void ShowImpact(Vector3 location, NanoBeamState state, Vector3 hitNormal)
        {
            GameObject impact = null;
            if (state.hitSomething)
            {
                if (state.hitSelf)
                    impact = HitSelfEffect;
                else if (state.targetType == TargetType.FusionShield)
                    impact = FusionShieldEffect;
                else if (state.targetType == TargetType.TeamBase || state.targetType == TargetType.FusionTower)
                    impact = ProtoniumEffect;
                else if (state.hitCube)
                    impact = state.hitAlly ? HealingEffect : AttackingEffect;
                else
                    impact = DustImpactEffect;
            }

            ShowOnly(impact);
            if (impact != null)
            {
                impact.transform.position = location;
                if (hitNormal != Vector3.zero)
                    impact.transform.rotation = Quaternion.LookRotation(hitNormal);
            }
        }

        void ShowOnly(GameObject impact)
        {
            SetActive(AttackingEffect, AttackingEffect == impact);
            SetActive(HealingEffect, HealingEffect == impact);
            SetActive(HitSelfEffect, HitSelfEffect == impact);
            SetActive(DustImpactEffect, DustImpactEffect == impact);
            SetActive(ProtoniumEffect, ProtoniumEffect == impact);
            SetActive(FusionShieldEffect, FusionShieldEffect == impact);
        }

        void HideEffects()
        {
            ShowOnly(null);
            SetActive(MuzzleFlash, false);
            SetActive(MuzzleFlashAttack, false);
        }

        static void SetActive(GameObject effect, bool active)
        {
            if (effect != null && effect.activeSelf != active)
                effect.SetActive(active);
        }
    }
}
