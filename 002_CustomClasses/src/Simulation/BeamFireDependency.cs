/*
 * Carries a beam shot event as bytes by reusing the hit layout of BeamHitsDependency. Serialising
 * writes exactly the base layout. Deserialising either reads that layout directly or, when the
 * replay compatibility version is below a threshold, skips a fixed header and hands a
 * length-prefixed block to the base reader.
 */
using UnityEngine;
using System.Collections.Generic;
using Simulation;
using CustomClasses.ReadWrite;
using CustomClasses.ReplaySystem;

namespace Simulation
{
    sealed class BeamFireDependency : BeamHitsDependency
    {
        #region Constructors

        public BeamFireDependency(Vector3 _launchPosition, Vector3 _hitPosition, Byte3 _lastHitCube, int _lastHitPlayer, bool _isHealing, bool _lastShot, Vector3 _hitEffectOffset, int _shooter, Byte3 _weaponGridKey, List<HitCubeInfo> _hitCubes, List<HitCubeInfo> _healedCubes, float _timestamp) :
            base(_lastHitCube, _lastHitPlayer, _isHealing, _lastShot, _hitEffectOffset, _shooter, _weaponGridKey, _hitCubes, _healedCubes, _timestamp)
        {

        }

        /// <summary>
        /// Held in text from a previous serialisation
        /// </summary>
        public BeamFireDependency(byte[] data) : base(data) { }

        #endregion

        #region Class Functions

        /// <summary>
        /// Writes only the base fields through a pooled writer; the array is taken inside the using
        /// block, before the writer is disposed.
        /// </summary>
        public override byte[] Serialise()
        {
            byte[] dependency;
            using (FastBinaryWriter writer = FastBinaryWriter.CreateOrGetFromPool())
            {
                base.SerialiseInternal(writer);
                dependency = writer.ToArray();
            }

            return dependency;
        }


        /// <summary>
        /// Which branch runs depends only on the global replay compatibility version, not on
        /// anything in the bytes themselves.
        /// </summary>
        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                // older versions stored the beam hits as a length-prefixed segment after a fixed header
                if (ReplayStatic.CompatibilityGameVersion < 6410) // ~old version
                {
                    reader.Offset += 12; // skip the fixed header
                    // deserialise the beam events as if it were a BeamHitsDependency.
                    int segmentLength = reader.ReadInt32();
                    // Rejects a negative length or one longer than what follows the 12-byte header
                    // and 4-byte prefix; for 40 bytes in total that leaves 40-16=24, so a length
                    // of at most 24 is accepted.
                    if (segmentLength < 0 || segmentLength > data.Length - reader.Offset)
                    {
                        throw new System.IO.EndOfStreamException("Beam hits segment length exceeds the available data.");
                    }
                    byte[] beamHitsDependency = reader.ReadBytes(segmentLength);
                    // The extracted segment is parsed by the base method with its own new reader,
                    // so its offsets start from zero rather than from the outer buffer.
                    base.Deserialise(beamHitsDependency);
                }
                else
                {
                    // Data at or above the threshold has no header, so the base fields are read
                    // straight from the start of the buffer.
                    DeserialiseInternal(reader);        
                }
            }
        }

        #endregion
    }
}
