/*
 * Shared replay constants: the game version of the replay being loaded, the 7-byte file header and
 * the metadata key strings.
 */
using Simulation;

namespace CustomClasses.ReplaySystem
{
    internal static class ReplayStatic
    {
        internal static int CompatibilityGameVersion;
        internal const byte HEADER_SIZE = 7;


        /// <summary>
        /// The array length is fixed by HEADER_SIZE, so the two must change together.
        /// </summary>
        internal static readonly byte[] Header = new byte[HEADER_SIZE] { 0x3C, 0x52, 0x43, 0xFF, 0x31, 0x35, 0x3E };

        /// <summary>
        /// Changing any key string changes what is stored in and looked up from replay metadata, so
        /// existing files would no longer match.
        /// </summary>
        public static readonly string ByteBattleOutcome         = "battleOutcome";
        public static readonly string BoolDecreaseFarawayPlayerQuality = "lowerFarAwayQual";
        public static readonly string IntegerTotalTicks                = "totalTicks";
        public static readonly string IntegerQualityLevel               = "qualityLevel";
        public static readonly string SeasonHolidayType                 = "holidayType";
        public static readonly string GameStartNetTime = "gameStartNetTime";
        public static readonly string GameEndNetTime = "gameEndNetTime";
    }
}
