/*
 * Records a beam's hits for the network and replay layer: who fired, the last player and cube hit,
 * the effect offset, the destroyed and healed cube lists, two flags and a timestamp. Serialise and
 * Deserialise each wrap a FastBinary writer or reader and call the protected SerialiseInternal and
 * DeserialiseInternal, which subclasses also call so that they share one byte layout. Both cube
 * lists pass through a paired helper that groups cubes into runs by owning machine. Write and read
 * order must match field by field, since nothing in the stream marks where one field ends.
 */
using UnityEngine;
using System.Collections.Generic;
using Simulation;
using CustomClasses.ReadWrite;
using CustomClasses.ReplaySystem;
using System;

namespace Simulation
{
    class BeamHitsDependency : NetworkEvents.NetworkDependency
    {
        #region Members

        public int shooter;
        public int lastHitPlayer;
        public Byte3 weaponGridKey;
        public Vector3 hitEffectOffset;
        public Byte3 lastHitCube;
        public bool isHealing;
        public bool lastShot;
        public float timeStamp { get; private set; }

        /// <summary>
        /// Field initializers run before any base constructor, so both lists exist before the
        /// byte[] constructor's base code runs.
        /// </summary>
        public List<HitCubeInfo> destroyedCubes = new List<HitCubeInfo>();
        public List<HitCubeInfo> healedCubes = new List<HitCubeInfo>();

        #endregion

        #region Constructors

        /// <summary>
        /// Held in text from a previous serialisation
        /// </summary>
        public BeamHitsDependency(byte[] data) : base(data) { }

        /// <summary>
        /// The given lists are stored by reference, so later changes the caller makes to them show
        /// up in this dependency.
        /// </summary>
        public BeamHitsDependency(Byte3 _lastHitCube, int _lastHitPlayer, bool _isHealing, bool _lastShot, Vector3 _hitEffectOffset, int _shooter, Byte3 _weaponGridKey, List<HitCubeInfo> _hitCubes, List<HitCubeInfo> _healedCubes, float _timestamp)
        {
            hitEffectOffset = _hitEffectOffset;
            shooter = _shooter;
            lastHitPlayer = _lastHitPlayer;
            weaponGridKey = _weaponGridKey;
            lastHitCube = _lastHitCube;
            destroyedCubes = _hitCubes;
            healedCubes = _healedCubes;
            timeStamp = _timestamp;
            isHealing = _isHealing;
            lastShot = _lastShot;
        }

        #endregion

        #region Class Functions

        /// <summary>
        /// Used when increasing beam time incrementally
        /// </summary>
        public void MinorIncreaseToTimeStamp()
        {
            // Each call adds one thousandth of a second; three calls move 2.000 to about 2.003.
            timeStamp += 0.001f;
        }

        public override byte[] Serialise()
        {
            using (FastBinaryWriter writer = FastBinaryWriter.CreateOrGetFromPool())
            {
                SerialiseInternal(writer);
                return writer.ToArray();
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                DeserialiseInternal(reader);
            }
        }

        /// <summary>
        /// Layout: shooter byte, hit player byte, weapon grid key and last hit cube as Byte3,
        /// compressed effect offset, destroyed cube block, healed cube block, one flags byte, then
        /// the timestamp as a float.
        /// </summary>
        protected void SerialiseInternal(FastBinaryWriter writer)
        {
            // add the shooter to the event                    
            writer.WriteByte((byte)shooter);
            // the hit player
            writer.WriteByte((byte)lastHitPlayer);
            // the grid which was used for the shot
            writer.WriteVectorByte3(weaponGridKey);
            // last hit cube                    
            writer.WriteVectorByte3(lastHitCube);

            // The offset goes through MachinePosition compression, so the value read back is the
            // decompressed form and not necessarily the exact original.
            writer.WriteCompressedVector3(DataCompressor.CompressVector3(hitEffectOffset, DataCompressor.CompressionType.MachinePosition));
            SerializeCubes(writer, destroyedCubes, false);

            // The healed block leaves out the destroyed flag for each cube, which is why the
            // reader must be told which block it is reading.
            SerializeCubes(writer, healedCubes, true);

            byte flags = 0;
            // Bit 0 holds isHealing and bit 1 lastShot; both true gives 3, and only lastShot gives
            // 2.
            flags |= (byte)(isHealing ? 1 << 0 : 0);
            flags |= (byte)(lastShot ? 1 << 1 : 0);

            writer.WriteByte(flags);

            writer.WriteSingle(timeStamp);
        }

        private void SerializeCubes(FastBinaryWriter bw, List<HitCubeInfo> hitCubeInfo, bool isHealing)
        {
            #region For Custom WriteByteArrayArray

            // Cubes are grouped into consecutive runs per machine, written as:
            // {byte 'machine count'}
            //      {byte 'machine'} {ushort 'machine cube count'}
            //      {Byte3 'grid location'} {bool 'destroyed' (not when healing)} {ushort 'damage'}

            byte instances = 0;
            // Holds one entry per run of consecutive cubes with the same machineOwner, not one per
            // distinct machine.
            List<byte> machineInstances = new List<byte>();

            List<int> machineSeperateCount = new List<int>();
            for (int i = 0; i < hitCubeInfo.Count; i++)
            {
                // The empty check makes the first cube always open a run, even when its owner
                // equals the starting value 0. Owners 4,4,7,4 give runs 4,7,4 starting at indices
                // 0,2,3.
                if (machineInstances.Count == 0 || instances != hitCubeInfo[i].machineOwner)
                {
                    instances = (byte)hitCubeInfo[i].machineOwner;
                    machineInstances.Add(instances);
                    machineSeperateCount.Add(i);
                }
            }
            // A final sentinel equal to the cube count closes the last run, so each run's length
            // is the next start minus its own: starts 0,2,3,4 give counts 2,1,1.
            machineSeperateCount.Add(hitCubeInfo.Count);
            int currentCountIndex = 0;

            // An empty list writes a single zero byte and nothing else for this block.
            bw.WriteByte((byte)machineInstances.Count);
            for (int i = 0; i < machineInstances.Count; i++)
            {
                bw.WriteByte(machineInstances[i]);

                ushort cubeCount = (ushort)(machineSeperateCount[i + 1] - machineSeperateCount[i]);
                
                bw.WriteUInt16(cubeCount);
                
                for (int cn = 0; cn < cubeCount; cn++)
                {                    
                    // Runs cover the list in order, so one running index walks every cube exactly
                    // once across all runs.
                    HitCubeInfo cube = hitCubeInfo[currentCountIndex++];

                    bw.WriteVectorByte3(cube.gridLoc);
                    
                    if (!isHealing)
                    {
                        bw.WriteBoolean(cube.destroyed);
                    }

                    // Damage is stored as an unsigned 16-bit value in both blocks.
                    ushort damageValue = (ushort)cube.damage;

                    bw.WriteUInt16(damageValue);
                }
            }

            #endregion
        }

        /// <summary>
        /// Reads in the same order that SerialiseInternal writes; any field added to one must be
        /// added to the other at the same position.
        /// </summary>
        protected void DeserialiseInternal(FastBinaryReader reader)
        {
            shooter = reader.ReadByte();
            lastHitPlayer = reader.ReadByte();
            weaponGridKey = reader.ReadVectorByte3();
            lastHitCube = reader.ReadVectorByte3();
            hitEffectOffset = DataCompressor.DecompressVector3(reader.ReadCompressedVector3(), DataCompressor.CompressionType.MachinePosition);
            // Cubes are appended to the existing lists rather than replacing their contents.
            DeserializeCubes(reader, destroyedCubes, false);
            DeserializeCubes(reader, healedCubes, true);
            byte flags = reader.ReadByte();
            isHealing = (flags & (1 << 0)) != 0;
            lastShot = (flags & (1 << 1)) != 0;
            
            timeStamp = reader.ReadSingle();
        }

        private void DeserializeCubes(FastBinaryReader br, List<HitCubeInfo> hitCubeInfo, bool isHealing)
        {
            #region For Custom WriteByteArrayArray

            // Reads the run count, then for each run the owner byte, the cube count and that many
            // cube records; each cube in a run gets that run's owner.
            byte machineInstances =  br.ReadByte();

            for (int mi = 0; mi < machineInstances; mi++)
            {
                int machineOwner = br.ReadByte();

                ushort cubeCount =  br.ReadUInt16();

                for (int cn = 0; cn < cubeCount; cn++)
                {
                    HitCubeInfo newCube = new HitCubeInfo();

                    newCube.machineOwner = machineOwner;

                    newCube.gridLoc = br.ReadVectorByte3();

                    // In the healed block no flag is stored, so destroyed keeps whatever value the
                    // HitCubeInfo constructor gave it.
                    if (!isHealing)
                    {
                        newCube.destroyed = br.ReadBoolean();
                    }


                    ushort damageShort = br.ReadUInt16();
                    newCube.damage = damageShort;

                    hitCubeInfo.Add(newCube);
                }
            }
            #endregion
        }

        #endregion
    }
}
