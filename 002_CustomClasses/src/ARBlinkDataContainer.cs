/*
 * Keeps the latest BlinkData passed to Submit and logs whether it is active. IsLogicActive stays
 * false until data with active set has been submitted.
 */
using Utility;
using CustomClasses;

public static class ARBlinkDataContainer {
    public static BlinkData Data { get; private set; }

    public static bool IsLogicActive {
        get {
            return Data != null && Data.active;
        }
    }

    /// <summary>
    /// data must not be null, because its active flag is read before anything else.
    /// </summary>
    internal static void Submit(BlinkData data) {
        if (data.active) {
            Console.Log("AR Blink found to be active");   

            if (ModerationData.IsAdmin) {
                Console.LogWarning($"Received Blink Availability: {data.active} {data.forceMultiplier} {data.cooldownTime}");
            }


        } else {
            Console.Log("AR Blink found to be disabled");
        }

        Data = data;
    }
}
