/*
 * Holds network tuning values as statics. The constants stay fixed, but the mutable fields keep
 * these defaults only until LoadNetworkSettingsRequest overwrites them from the server.
 * NetworkManagerRiptide reads TimeoutTime once in its constructor, and it reads the send-attempt
 * values on each connection. A change made later therefore reaches an existing client or
 * connection only at those points.
 */
using Utility;

namespace CustomClasses.Networking
{
    internal static class NetworkSettings
    {
        public static int ChatMaxCharCount = 128;
        public static int MaxConnectionAttempts = 5;

        public const int MAX_PAYLOAD_SIZE_BYTES = 8192;
        public const int CONNECTING_HEARTBEAT_INTERVAL_MS = 3000;
        public const int BATTLE_HEARTBEAT_INTERVAL_MS = 1000;
        public static bool PoorConnectionDisconnect = false;
        public static int MaxSendAttempts = 20;
        public static int MaxAvgSendAttempts = 10;
        public static int AvgSendAttemptsResilience = 80;
        public static int TimeoutTime = 30000;

        /// <summary>
        /// The log order matches the server message layout, and it prints the three send-attempt
        /// values only when PoorConnectionDisconnect is true, the same case in which they are read.
        /// </summary>
        internal static void PrintToLog()
        {
            Console.SystemLog(string.Format("NetworkSettings.ChatMaxCharCount: {0}", ChatMaxCharCount));
            Console.SystemLog(string.Format("NetworkSettings.MaxConnectionAttempts: {0}", MaxConnectionAttempts));
            Console.SystemLog(string.Format("NetworkSettings.PoorConnectionDisconnect: {0}", PoorConnectionDisconnect));
            if (PoorConnectionDisconnect)
            {
                Console.SystemLog(string.Format("NetworkSettings.MaxSendAttempts: {0}", MaxSendAttempts));
                Console.SystemLog(string.Format("NetworkSettings.MaxAvgSendAttempts: {0}", MaxAvgSendAttempts));
                Console.SystemLog(string.Format("NetworkSettings.AvgSendAttemptsResilience: {0}", AvgSendAttemptsResilience));
            }
            Console.SystemLog(string.Format("NetworkSettings.TimeoutTime: {0}", TimeoutTime));
        }
    }
}
