using System.Collections.Generic;
using Framework.Tick;

namespace Simulation
{
    /// <summary>
    /// Counts the hits this client reported to the server that have not been answered yet, per
    /// kind (cube fire, nano heal, nano damage) and target type. A report still unanswered after
    /// RESPONSE_TIMEOUT seconds is dropped and logged.
    /// </summary>
    internal sealed class WeaponFireStateSync : IWeaponFireStateSync, ITickable
    {
        const float RESPONSE_TIMEOUT = 5f;

        enum FireKind { Cube, NanoHeal, NanoDamage }

        struct PendingReport
        {
            public FireKind kind;
            public TargetType targetType;
            public float age;
        }

        readonly List<PendingReport> _pending = new List<PendingReport>();

        public void DamageReportedToServer(WeaponFireDependency dependency, TargetType targetType)
        {
            Add(FireKind.Cube, targetType);
        }

        public void ReceivedFireResponse(DestroyCubeDependency dependency, TargetType targetType)
        {
            Remove(FireKind.Cube, targetType);
        }

        public void NanoHealReportedToServer(BeamHitsDependency dependency, TargetType targetType)
        {
            Add(FireKind.NanoHeal, targetType);
        }

        public void ReceivedNanoHealResponse(BeamHitsDependency dependency, TargetType targetType)
        {
            Remove(FireKind.NanoHeal, targetType);
        }

        public void NanoDamageReportedToServer(BeamHitsDependency dependency, TargetType targetType)
        {
            Add(FireKind.NanoDamage, targetType);
        }

        public void ReceivedNanoFireResponse(BeamHitsDependency dependency, TargetType targetType)
        {
            Remove(FireKind.NanoDamage, targetType);
        }

        public void Tick(float deltaSec)
        {
            for (int i = _pending.Count - 1; i >= 0; i--)
            {
                PendingReport report = _pending[i];
                report.age += deltaSec;
                if (report.age >= RESPONSE_TIMEOUT)
                {
                    _pending.RemoveAt(i);
                    Utility.Console.LogWarning(string.Format("No server response to {0} fire at {1}", report.kind, report.targetType));
                }
                else
                    _pending[i] = report;
            }
        }

        void Add(FireKind kind, TargetType targetType)
        {
            _pending.Add(new PendingReport { kind = kind, targetType = targetType });
        }

        /// <summary>
        /// Answers come back in the order reports were sent, so the oldest matching report goes.
        /// </summary>
        void Remove(FireKind kind, TargetType targetType)
        {
            for (int i = 0; i < _pending.Count; i++)
            {
                if (_pending[i].kind == kind && _pending[i].targetType == targetType)
                {
                    _pending.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
