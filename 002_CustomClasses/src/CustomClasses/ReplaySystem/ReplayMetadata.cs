/*
 * Holds a replay's typed key/value metadata and converts it to and from a binary block. Callers
 * fill or read five kinds of value through the Set, Get and TryGet methods, which are backed by
 * four dictionaries; bools and bytes share one dictionary under different key prefixes. Serialize
 * writes a fixed header, the version and game fields, four entry counts and then every entry.
 * Deserialize reads that same layout in the same order, so any change to one must be mirrored in
 * the other. Keys and string values pass through Shift on the way out and through its inverse on
 * the way in.
 */
#nullable disable warnings

using System.Collections.Generic;
using System.IO;
using Utility;

namespace CustomClasses.ReplaySystem
{
    internal class ReplayMetadata : IReplayMetadataRecorder, IReplayMetadataReader
    {
        /// <summary>
        /// Bool and byte keys get different prefixes before going into _byteData, so SetBool("x")
        /// and SetByte("x") are stored as "bx" and "8x" and never overwrite each other.
        /// </summary>
        private const string BYTE_PREFIX = "8";
        private const string BOOL_PREFIX = "b";

        public int gameVersion;

        // Used to save and detect future version incompatibilities 
        public int replaySystemVersion;

        // Live server = 1, Dev server = 0
        public bool liveServerGame;
        public GameModeType gamemode;

        // Caesar Cipher basically, done to scramble the strings in binary
        private bool usesStringShifting = false;

        /// <summary>
        /// Only _byteData adds a prefix to the key; the other dictionaries use the caller's key as
        /// given. Every Set method overwrites an existing key rather than adding a duplicate.
        /// </summary>
        private Dictionary<string, byte> _byteData = new Dictionary<string, byte>();
        private Dictionary<string, int> _intData = new Dictionary<string, int>();
        private Dictionary<string, float> _floatData = new Dictionary<string, float>();
        private Dictionary<string, string> _stringData = new Dictionary<string, string>();

        /// <summary>
        /// Leaves every header field at its default value; DeserializeMetadata uses this
        /// constructor before filling the instance from a stream.
        /// </summary>
        public ReplayMetadata() { }

        public ReplayMetadata(int gameVersion, int replaySystemVersion, bool liveServerGame,
            GameModeType gamemode)
        {
            this.gameVersion = gameVersion;
            this.replaySystemVersion = replaySystemVersion;
            this.liveServerGame = liveServerGame;
            this.gamemode = gamemode;
        }

        public bool GetBool(string key, bool valueWhenNotFound = false, bool print = false)
        {
            // The unprefixed key is kept so that the log line shows the key the caller passed.
            string orgKey = key;
            key = BOOL_PREFIX + key;

            bool result;
            if (_byteData.TryGetValue(key, out byte b))
            {
                // Any nonzero stored byte reads as true. A missing key returns valueWhenNotFound.
                result = b > 0;
            }
            else
            {
                result = valueWhenNotFound;
            }

            if (print)
            {
                Utility.Console.Log($"ReplayMetadata bool {orgKey} = {result}");
            }

            return result;
        }

        public byte GetByte(string key, byte valueWhenNotFound = 0, bool print = false)
        {
            string orgKey = key;
            key = BYTE_PREFIX + key;

            if (!_byteData.TryGetValue(key, out byte result)) result = valueWhenNotFound;
            if (print) Utility.Console.Log($"ReplayMetadata byte {orgKey} = {result}");

            return result;
        }

        public int GetInt(string key, int valueWhenNotFound = 0, bool print = false)
        {
            if (!_intData.TryGetValue(key, out int result)) result = valueWhenNotFound;
            if (print) Utility.Console.Log($"ReplayMetadata int {key} = {result}");

            return result;
        }

        public float GetFloat(string key, float valueWhenNotFound = 0.0f, bool print = false)
        {
            if (!_floatData.TryGetValue(key, out float result)) result = valueWhenNotFound;
            if (print) Utility.Console.Log($"ReplayMetadata float {key} = {result}");

            return result;
        }

        public string GetString(string key, string valueWhenNotFound = "", bool print = false)
        {
            if (!_stringData.TryGetValue(key, out string result)) result = valueWhenNotFound;
            if (print) Utility.Console.Log($"ReplayMetadata str {key} = {result}");

            return result;
        }

        /// <summary>
        /// Applies the byte prefix in the same way as GetByte, so a value stored by SetBool is not
        /// visible here.
        /// </summary>
        public bool TryGetByte(string key, out byte output)
        {
            key = BYTE_PREFIX + key;
            return _byteData.TryGetValue(key, out output);
        }

        /// <summary>
        /// Int, float and string lookups use the key exactly as given, with no prefix.
        /// </summary>
        public bool TryGetInt(string key, out int output)
        {
            return _intData.TryGetValue(key, out output);
        }

        public bool TryGetFloat(string key, out float output)
        {
            return _floatData.TryGetValue(key, out output);
        }

        public bool TryGetString(string key, out string output)
        {
            return _stringData.TryGetValue(key, out output);
        }

        /// <summary>
        /// True is stored as 255 and false as 0, but GetBool treats any nonzero byte under the bool
        /// key as true.
        /// </summary>
        public void SetBool(string key, bool value)
        {
            key = BOOL_PREFIX + key;

            if (value)
            {
                _byteData[key] = byte.MaxValue;
            }
            else
            {
                _byteData[key] = 0;
            }
        }

        public void SetByte(string key, byte value)
        {
            key = BYTE_PREFIX + key;
            _byteData[key] = value;
        }

        public void SetInt(string key, int value)
        {
            _intData[key] = value;
        }

        public void SetString(string key, string value)
        {
            _stringData[key] = value;
        }

        public void SetFloat(string key, float value)
        {
            _floatData[key] = value;
        }

        [System.Obsolete]
        public string GetAndPrint(string key, string valueWhenNotFound = "")
        {
            return GetString(key, valueWhenNotFound, true);
        }

        /// <summary>
        /// Compares the next seven bytes with ReplayStatic.Header and throws ReplayHeaderException
        /// at the first mismatch. If the stream is shorter than seven bytes, BinaryReader.ReadByte
        /// throws EndOfStreamException instead.
        /// </summary>
        private void CheckHeaderOrThrow(BinaryReader reader)
        {
            for (int i = 0; i < 7; i++)
            {
                byte b = reader.ReadByte();
                if (b != ReplayStatic.Header[i])
                {
                    throw new ReplayHeaderException("The file is not a valid replay file or is corrupted");
                }
            }
        }

        /// <summary>
        /// Writes seven header bytes, then gameVersion as a 32-bit int and replaySystemVersion
        /// through int24Serializer. Three single bytes follow for the server flag, the game mode
        /// and the shifting flag, then four ushort counts, then the entries grouped by type in the
        /// same order as the counts.
        /// </summary>
        internal void Serialize(BinaryWriter writer)
        {
            for (int i = 0; i < 7; i++)
            {
                writer.Write(ReplayStatic.Header[i]);
            }

            writer.Write(gameVersion);
            int24Serializer.WriteInt24(writer, replaySystemVersion);
            writer.Write(liveServerGame.ToByte());
            // The game mode is cast to a single byte, so its value must lie within 0 to 255 to
            // read back unchanged.
            writer.Write((byte) gamemode);
            // Only Deserialize ever sets usesStringShifting, so a newly built instance writes a
            // zero flag and stores its keys unshifted.
            writer.Write(usesStringShifting.ToByte());

            // Each count is cast to ushort, so a dictionary with more than 65535 entries would
            // write a wrapped count that no longer matches the entries that follow.
            ushort byteDataCount = (ushort) _byteData.Count;
            ushort intDataCount = (ushort) _intData.Count;
            ushort stringDataCount = (ushort) _stringData.Count;
            ushort floatDataCount = (ushort) _floatData.Count;

            writer.Write(byteDataCount);
            writer.Write(intDataCount);
            writer.Write(stringDataCount);
            writer.Write(floatDataCount);

            // Writing Data
            foreach (var byteData in _byteData)
            {
                writer.WriteStringByteLength(Shift(byteData.Key));
                writer.Write(byteData.Value);
            }

            foreach (var intData in _intData)
            {
                writer.WriteStringByteLength(Shift(intData.Key));
                writer.Write(intData.Value);
            }

            foreach (var stringData in _stringData)
            {
                writer.WriteStringByteLength(Shift(stringData.Key));
                // Every key uses the byte-length string writer, while string values use the
                // UInt16-length one; Deserialize must read them back with the matching helpers.
                writer.WriteStringUInt16Length(Shift(stringData.Value));
            }

            foreach (var floatData in _floatData)
            {
                writer.WriteStringByteLength(Shift(floatData.Key));
                writer.Write(floatData.Value);
            }
        }

        /// <summary>
        /// The shifting flag is read before any entry, so Shift already knows whether to undo the
        /// scrambling when the keys are decoded.
        /// </summary>
        internal void Deserialize(BinaryReader reader)
        {
            CheckHeaderOrThrow(reader);
            _stringData.Clear();

            gameVersion = reader.ReadInt32();
            replaySystemVersion = int24Serializer.ReadInt24(reader);
            liveServerGame = reader.ReadByte().ToBoolean();
            gamemode = (GameModeType) reader.ReadByte();
            usesStringShifting = reader.ReadByte().ToBoolean();

            // The counts are read in the order byte, int, string, float, and the loops below
            // consume the entries in that same order; swapping any two loops would misalign the
            // stream.
            var byteDataCount = reader.ReadUInt16();
            var intDataCount = reader.ReadUInt16();
            var stringDataCount = reader.ReadUInt16();
            var floatDataCount = reader.ReadUInt16();

            for (int i = 0; i < byteDataCount; i++)
            {
                // Byte and bool keys were written with their prefixes, so once unshifted they go
                // straight back into _byteData, where GetBool and GetByte find them.
                string key = Shift(reader.ReadStringByteLength(), true);

                // Values are stored through the indexer, so a key that appears twice in the data
                // keeps its last value instead of throwing.
                _byteData[key] = reader.ReadByte();
            }

            for (int i = 0; i < intDataCount; i++)
            {
                string key = Shift(reader.ReadStringByteLength(), true);

                _intData[key] = reader.ReadInt32();
            }

            for (int i = 0; i < stringDataCount; i++)
            {
                string key = Shift(reader.ReadStringByteLength(), true);
                string value = Shift(reader.ReadStringUInt16Length(), true);

                _stringData[key] = value;
            }

            for (int i = 0; i < floatDataCount; i++)
            {
                string key = Shift(reader.ReadStringByteLength(), true);

                _floatData[key] = reader.ReadSingle();
            }
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and a BinaryReader for a single Deserialize call.
        /// Exceptions from the header check or from a short stream reach the caller.
        /// </summary>
        public static ReplayMetadata DeserializeMetadata(byte[] data)
        {
            ReplayMetadata metadata = new ReplayMetadata();
            using (MemoryStream s = new MemoryStream(data))
            {
                using (BinaryReader r = new BinaryReader(s))
                {
                    metadata.Deserialize(r);
                }
            }

            return metadata;
        }

        // inverse is used when we deserialize
        private string Shift(string str, bool inverse = false)
        {
            // With the flag off, the string is returned unchanged in both directions.
            if (!usesStringShifting) return str;

            int len = str.Length;
            char[] chars = new char[len];

            // The offsets depend only on position and length: the starting seed is len % 4 and it
            // grows by one for each character, so the inverse call on a string of the same length
            // retraces the same offsets. For "abc", the seed starts at 3, giving dir 0, 1 and 2:
            // 'a'-2 is '_', 'b'+7 is 'i' and 'c'+4 is 'g', so the result is "_ig".
            int seed = len % 4;

            for (int i = 0; i < len; i++)
            {
                char c = str[i];
                // dir cycles through 0, 1 and 2, and each inverse case applies the opposite offset
                // of its forward case.
                int dir = seed % 3;

                if (!inverse)
                {
                    switch (dir)
                    {
                        // Caesar Cipher
                        case 0:
                            c = (char) (c - 2);
                            break;
                        case 1:
                            c = (char) (c + 7);
                            break;
                        case 2:
                            c = (char) (c + 4);
                            break;
                    }
                }
                else
                {
                    switch (dir)
                    {
                        // Inverse Caesar Cipher
                        case 0:
                            c = (char) (c + 2);
                            break;
                        case 1:
                            c = (char) (c - 7);
                            break;
                        case 2:
                            c = (char) (c - 4);
                            break;
                    }
                }

                seed++;
                chars[i] = c;
            }

            return new string(chars);
        }
    }
}
