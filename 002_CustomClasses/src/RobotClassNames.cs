/// <summary>
/// Display names indexed by RobotClass.
/// </summary>
internal static class RobotClassNames
{
    private static readonly string[] _array = {
          "Unknown",
          "Unknown",
          "Plasma Drone",
          "Plasma Bomber",
          "Plasma Hover",
          "Plasma Cruiser",
          "Rail Drone",
          "Rail Flier",
          "Rail Hover",
          "Rail Cruiser",
          "Scout",
          "SMG Drone",
          "Interceptor",
          "SMG Hover",
          "SMG Cruiser",
          "Plasma Walker",
          "Rail Walker",
          "SMG Walker",
          "Medic Walker",
          "Medic Cruiser",
          "Medic Drone",
          "Medic Flier",
          "Medic Hover",
          "Medic Tank",
          "Tesla Walker",
          "Tesla Cruiser",
          "Tesla Drone",
          "Tesla Flier",
          "Tesla Hover",
          "Tesla Tank",
          "Scout Walker",
          "Scout Cruiser",
          "Scout Drone",
          "Scout Flier",
          "Scout Hover",
          "Scout Tank",
          "SMG Tank",
          "Plasma Tank",
          "Rail Tank",
          "Scout Copter",
          "SMG Copter",
          "Plasma Copter",
          "Rail Copter",
          "Medic Copter",
          "Tesla Copter",
          "Megabot",
          "Megabot"
    };

    internal static string GetName(RobotClass robotClass)
    {
        // Offset by one: a RobotClass value of -1 reads the first "Unknown". Values outside the
        // table throw IndexOutOfRangeException.
        return _array[(int)robotClass + 1];
    }
}
