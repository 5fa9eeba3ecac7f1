/*
 * Holds one player's match data: the name, the robot, tier, rank, team and platoon, the weapon and
 * armour data, two flags, and any alternative machines. Two constructors fill a subset of the
 * fields from arguments. The byte-array constructor keeps the raw bytes and reads every field in a
 * fixed order, so the writer and this reader must agree field by field.
 */
using System;
using System.IO;

namespace LobbyServiceLayer
{
    /// <summary>
    /// One extra machine of a player. Its weapon category is derived from the robot class on every
    /// read rather than stored.
    /// </summary>
    internal sealed class AlternativeMachineData
    {
        public string robotName = "";
        public byte[] robotData;
        public RobotClass robotClass;

        public WeaponCategory weaponCategory { get { return RobotClassUtility.GetWeaponCategory(robotClass); } }

        public AlternativeMachineData()
        {
        }

    }
    sealed class PlayerDataDependency
    {
        public string robotName;
        public string garageSlotName;

        public uint tier;//required planetside tier. 1-3
        public uint hightestPlatoonTier;
        public float robotRank;
        public int teamId;
        public int platoonId;


        public WeaponCategory weaponCategory;

        public uint armourTier;
        public RobotClass robotClass;
        public byte[] robotData;

        public bool isBoss
        {
            get;
            set;
        }

        public bool isPremium
        {
            get;
            set;
        }

        public string playerName { get { return _userName; } }

        /// <summary>
        /// Starts empty, so robotCount and loops work when no alternatives are read or set.
        /// </summary>
        internal AlternativeMachineData[] alternativeMachines = new AlternativeMachineData[0];

        private string _userName;
        internal byte[] rawDataForReplay;
        /// <summary>
        /// The main robot plus the alternatives, so two alternative machines give 3.
        /// </summary>
        internal int robotCount { get { return 1 + alternativeMachines.Length; } }

        public PlayerDataDependency(string _robotName, string _garageSlotName, uint _tier, float _rank, WeaponCategory weapon, RobotClass _robotClass)
        {
            robotName = _robotName;
            garageSlotName = _garageSlotName;

            tier = _tier;
            robotRank = _rank;

            weaponCategory = weapon;
            robotClass = _robotClass;

            // The name comes from the local session, so this constructor describes the local
            // player, on team 0 with no platoon.
            _userName = PlayerIOUtility.Instance.MyPlayerName;
            teamId = 0;
            platoonId = LobbyClientUnity.NO_PLATOON_ID;
        }

        /// <summary>
        /// The name is supplied by the caller, and tier, rank, team and garage slot keep their
        /// defaults.
        /// </summary>
        public PlayerDataDependency(string _name, string _robotName, WeaponCategory _weaponCategory, uint _armourTier, RobotClass _robotClass)
        {
            _userName = _name;
            robotName = _robotName;

            weaponCategory = _weaponCategory;
            armourTier = _armourTier;
            robotClass = _robotClass;

            platoonId = LobbyClientUnity.NO_PLATOON_ID;
        }

        public PlayerDataDependency(byte[] data)
        {
            rawDataForReplay = data;
            Deserialise(data);
        }

        private void Deserialise(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                _userName = reader.ReadString();
                robotName = reader.ReadString();
                garageSlotName = reader.ReadString();
                // Tier, platoon tier, team, platoon, weapon, armour and class each take one byte,
                // so each ranges from 0 to 255.
                tier = reader.ReadByte();
                hightestPlatoonTier = reader.ReadByte();
                robotRank = reader.ReadSingle();
                teamId = reader.ReadByte();
                platoonId = reader.ReadByte();
                weaponCategory = (WeaponCategory)reader.ReadByte();
                armourTier = reader.ReadByte();
                robotClass = (RobotClass)reader.ReadByte();
                // Only a byte of exactly 1 counts as true.
                isBoss = (reader.ReadByte() == 1);
                isPremium = (reader.ReadByte() == 1);
                Int32 count = reader.ReadInt32();
                // A count of zero or less reads no bytes and leaves robotData null.
                if (count > 0)
                {
                    robotData = reader.ReadBytes(count);
                }

                // From version 6300 a one-byte count follows, then that many records of name,
                // class byte and length-prefixed robot data. Below that version the array stays
                // empty.
                if (CustomClasses.ReplaySystem.ReplayStatic.CompatibilityGameVersion >= 6300)
                {
                    byte alternativeMachinesCount = reader.ReadByte();
                    alternativeMachines = new AlternativeMachineData[alternativeMachinesCount];
                    for (int i = 0; i < alternativeMachinesCount; i++)
                    {
                        AlternativeMachineData aMdata = new AlternativeMachineData();

                        aMdata.robotName = reader.ReadString();
                        aMdata.robotClass = (RobotClass)reader.ReadByte();
                        count = reader.ReadInt32();
                        aMdata.robotData = reader.ReadBytes(count);

                        alternativeMachines[i] = aMdata;
                    }
                }
            }
        }
    }
}
