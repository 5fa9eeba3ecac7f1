/*
 * Holds everything a replay needs and turns it into one byte array and back. That covers metadata,
 * tick interval, per-player blobs, arena models, cube database, local and remote motion data and
 * events. Recorders fill the public lists and dictionaries during play. Serialize writes the
 * sections in a fixed order and Deserialize must read them back in that same order. The
 * arena-model and cube-database sections appear only under conditions taken from the metadata.
 * Metadata comes first, which lets DeserializeMetadataOnly read just that block. Deserialize wraps
 * each section's failure in a CorruptedReplayException naming the section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CustomClasses.ReplaySystem.Events;
using CustomClasses.Utils;
using PlayerIOClient;
using Simulation;
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
    internal class Replay
    {
        /// <summary>
        /// Events are accepted only while the game state is Simulation; otherwise the error is
        /// logged, not thrown, and the event is dropped.
        /// </summary>
        public void RecordEvent(ReplayEvent ev)
        {
            if (WorldSwitching.GetGameState() == GameState.Simulation)
            {
                this.events.Add(ev);
                return;
            }
            Utility.Console.LogError(new InvalidOperationException(string.Format("Tried to record a replay event while game is in {0} state. This is not allowed.", WorldSwitching.GetGameState())));
        }

        public void RecordRemotePlayerMotion(int playerId, int replayTick, MachineMotionDependency motion)
        {
            RemotePlayerData remotePlayerData;
            // Creates a RemotePlayerData the first time a player id is seen.
            if (!this.remotePlayerMotionData.TryGetValue(playerId, out remotePlayerData))
            {
                remotePlayerData = new RemotePlayerData();
                this.remotePlayerMotionData[playerId] = remotePlayerData;
            }
            remotePlayerData.Record(replayTick, motion);
        }

        public void SetTickingInterval(float interval)
        {
            this._tickInterval = interval;
        }

        public float GetTickingInterval()
        {
            return this._tickInterval;
        }

        /// <summary>
        /// Converts seconds to whole ticks: with a 0.02 s interval, 1.3 s gives 1.3*50=65 ticks.
        /// </summary>
        public int SecondsToTicks(float seconds)
        {
            float num = 1f / this._tickInterval;
            return Mathf.RoundToInt(seconds * num);
        }

        public ReplayMetadata GetMetadata()
        {
            return this._metadata;
        }

        public byte[] Serialize(UsedCubesList usedCubes, ICubeCatalog cubeCatalog)
        {
            byte[] result;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    // The interval is stored inside the metadata and again as a raw float right
                    // after it; Deserialize reads the raw float.
                    this._metadata.SetFloat("tickInterval", this._tickInterval);
                    this._metadata.Serialize(binaryWriter);
                    binaryWriter.Write(this._tickInterval);
                    binaryWriter.Write((byte)this.compressionLevel);
                    // The player count is cast to byte, so only its low 8 bits are written.
                    binaryWriter.Write((byte)this.playersData.Count);
                    foreach (byte[] array in this.playersData)
                    {
                        // Each player blob is length-prefixed so the reader can slice it back out
                        // with ReadBytes.
                        int24Serializer.WriteUInt24(binaryWriter, (uint)array.Length);
                        binaryWriter.Write(array);
                    }
                    // Both lengths are written before both arrays; Deserialize reads two ushorts,
                    // then the tower bytes, then the base bytes, so this order must stay.
                    if (GameModeUtil.IsBattleArenaStyle(this._metadata.gamemode) && this._metadata.GetBool("mp", true, false))
                    {
                        binaryWriter.Write((ushort)this.fusionTowerModel.Length);
                        binaryWriter.Write((ushort)this.teamBaseModel.Length);
                        binaryWriter.Write(this.fusionTowerModel);
                        binaryWriter.Write(this.teamBaseModel);
                    }
                    // The cube database is included only for metadata gameVersion 6225 or later;
                    // Deserialize uses the same test.
                    if (this._metadata.gameVersion >= 6225)
                    {
                        this.cubeDatabase.Serialize(binaryWriter, usedCubes, cubeCatalog);
                    }
                    int24Serializer.WriteUInt24(binaryWriter, (uint)this.localPlayerMotionData.Count);
                    foreach (LocalPlayerFrame localPlayerFrame in this.localPlayerMotionData)
                    {
                        localPlayerFrame.Serialize(binaryWriter);
                    }
                    // Remote player ids are written as single bytes, each followed by that
                    // player's tick data.
                    binaryWriter.Write((byte)this.remotePlayerMotionData.Count);
                    foreach (KeyValuePair<int, RemotePlayerData> keyValuePair in this.remotePlayerMotionData)
                    {
                        binaryWriter.Write((byte)keyValuePair.Key);
                        keyValuePair.Value.Serialize(binaryWriter);
                    }
                    // The event count is a full 32-bit int, unlike the 24-bit and byte counts
                    // above.
                    binaryWriter.Write(this.events.Count);
                    foreach (ReplayEvent ev in this.events)
                    {
                        ReplayEvent.SerializeEvent(ev, binaryWriter);
                    }
                    result = memoryStream.ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Reads only the leading metadata block, which works because Serialize writes the metadata
        /// first.
        /// </summary>
        public void DeserializeMetadataOnly(byte[] data)
        {
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                {
                    this._metadata.Deserialize(binaryReader);
                }
            }
        }

        public void Deserialize(byte[] data)
        {
            // Records a recoverable event failure; the matching exception is raised only after the
            // whole file has been read and the summary logged.
            bool flag = false;
            using (StopwatchUtil.StartMeasuring("Loading replay file"))
            {
                using (MemoryStream memoryStream = new MemoryStream(data))
                {
                    using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                    {
                        this._metadata.Deserialize(binaryReader);
                        this._tickInterval = binaryReader.ReadSingle();
                        // For a positive interval such as 0.02 this computes round(0.02*50)=1; the
                        // replay is rejected when the result is zero or below.
                        if (this.SecondsToTicks(this._tickInterval) <= 0)
                        {
                            throw new CorruptedReplayException(string.Format("Invalid replay tick rate. {0}", this._tickInterval));
                        }
                        this.compressionLevel = (ReplayCompressionLevel)binaryReader.ReadByte();
                        try
                        {
                            // Up to 255 player blobs, each read with its 24-bit length.
                            byte b = binaryReader.ReadByte();
                            for (int i = 0; i < b; i++)
                            {
                                uint num = int24Serializer.ReadUInt24(binaryReader);
                                // BinaryReader.ReadBytes returns fewer bytes than requested if the
                                // stream ends early, without throwing.
                                byte[] item = binaryReader.ReadBytes((int)num);
                                this.playersData.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new CorruptedReplayException("Failed to read Players data", ex);
                        }
                        // Same condition as in Serialize, so the file's own metadata decides
                        // whether this section exists.
                        if (GameModeUtil.IsBattleArenaStyle(this._metadata.gamemode) && this._metadata.GetBool("mp", true, false))
                        {
                            try
                            {
                                ushort count = binaryReader.ReadUInt16();
                                ushort count2 = binaryReader.ReadUInt16();
                                this.fusionTowerModel = binaryReader.ReadBytes(count);
                                this.teamBaseModel = binaryReader.ReadBytes(count2);
                            }
                            catch (Exception ex2)
                            {
                                throw new CorruptedReplayException("Failed to read battle arena data", ex2);
                            }
                        }
                        try
                        {
                            if (this._metadata.gameVersion >= 6225)
                            {
                                this.cubeDatabase.Deserialize(binaryReader);
                            }
                            else
                            {
                                Utility.Console.Log(string.Format("Replay recorded in {0}, skip reading cube database", this._metadata.gameVersion));
                            }
                        }
                        catch (Exception ex3)
                        {
                            throw new CorruptedReplayException("Failed to read cube database", ex3);
                        }
                        try
                        {
                            int num2 = (int)int24Serializer.ReadUInt24(binaryReader);
                            // Capacity is capped by the remaining bytes so a large count from a
                            // damaged file does not preallocate; the loop still reads num2 frames,
                            // and running out of data throws.
                            this.localPlayerMotionData = new List<LocalPlayerFrame>(Replay.CapacityForRemaining(num2, memoryStream));
                            for (int j = 0; j < num2; j++)
                            {
                                this.localPlayerMotionData.Add(new LocalPlayerFrame(binaryReader));
                            }
                        }
                        catch (Exception ex4)
                        {
                            throw new CorruptedReplayException("Failed to read local player motion data", ex4);
                        }
                        try
                        {
                            int num3 = binaryReader.ReadByte();
                            this.remotePlayerMotionData = new Dictionary<int, RemotePlayerData>(num3);
                            for (int k = 0; k < num3; k++)
                            {
                                byte b2 = binaryReader.ReadByte();
                                this.remotePlayerMotionData[b2] = new RemotePlayerData(binaryReader);
                            }
                        }
                        catch (Exception ex5)
                        {
                            throw new CorruptedReplayException("Failed to read remote player motion data", ex5);
                        }
                        try
                        {
                            int num4 = binaryReader.ReadInt32();
                            this.events = new List<ReplayEvent>(Replay.CapacityForRemaining(num4, memoryStream));
                            for (int l = 0; l < num4; l++)
                            {
                                ReplayEventDeserializeOutcome replayEventDeserializeOutcome;
                                // FailedButCanStillRun marks the replay but keeps a non-null
                                // event. Null events and Failed events are skipped.
                                ReplayEvent replayEvent = ReplayEvent.DeserializeEvent(binaryReader, out replayEventDeserializeOutcome);
                                if (replayEventDeserializeOutcome == ReplayEventDeserializeOutcome.FailedButCanStillRun)
                                {
                                    flag = true;
                                    Utility.Console.Log(string.Format("Error while loading replay, but Can still run (ReplayEventDeserializeOutcome.{0})", replayEventDeserializeOutcome));
                                }
                                if (replayEvent == null)
                                {
                                    Utility.Console.Log("Read null replay event, skipping...");
                                }
                                else if (replayEventDeserializeOutcome == ReplayEventDeserializeOutcome.Failed)
                                {
                                    Utility.Console.Log(string.Format("Replay event deserialize outcome returned ReplayEventDeserializeOutcome.{0}, skipping", replayEventDeserializeOutcome));
                                }
                                else
                                {
                                    this.events.Add(replayEvent);
                                }
                            }
                        }
                        catch (Exception ex6)
                        {
                            throw new CorruptedReplayException("Failed to read event data", ex6);
                        }
                    }
                }
                Utility.Console.SystemLog(string.Format("Replay parsed. Players: {0}, events: {1}, total ticks: {2}, local player motion frames: {3}", new object[]
                {
                    this.playersData.Count,
                    this.events.Count,
                    this._metadata.GetInt(ReplayStatic.IntegerTotalTicks, 0, false),
                    this.localPlayerMotionData.Count
                }));
                // Thrown after all data has been loaded into this object and logged.
                if (flag)
                {
                    throw new ReplaySilentEventException();
                }
            }
        }

        /// <summary>
        /// Example: a count of 1,000,000 with 200 bytes left returns 200.
        /// </summary>
        private static int CapacityForRemaining(int count, Stream stream)
        {
            return (int)Math.Min(count, stream.Length - stream.Position);
        }

        public const string REPLAY_EXTENSION = "rc15replay";

        /// <summary>
        /// New recordings start from metadata built with 6420 and the current game mode type.
        /// </summary>
        private ReplayMetadata _metadata = new ReplayMetadata(6420, 0, PlayerIOUtility.Instance.isLiveEnvironment, WorldSwitching.GetGameModeType());

        public List<byte[]> playersData = new List<byte[]>();

        public byte[] teamBaseModel = new byte[0];

        public byte[] fusionTowerModel = new byte[0];

        private float _tickInterval;

        public ReplayCompressionLevel compressionLevel;

        /// <summary>
        /// Filled by LocalPlayerRecorder during play and replaced by Deserialize when loading.
        /// </summary>
        public List<LocalPlayerFrame> localPlayerMotionData = new List<LocalPlayerFrame>(4096);

        /// <summary>
        /// Keyed by remote player id; ids are stored as single bytes in the file.
        /// </summary>
        public Dictionary<int, RemotePlayerData> remotePlayerMotionData = new Dictionary<int, RemotePlayerData>();

        public List<ReplayEvent> events = new List<ReplayEvent>(512);

        public CubeDatabase cubeDatabase = new CubeDatabase();
    }
}
