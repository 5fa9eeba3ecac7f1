/// <summary>
/// Save outcomes where SUCCESS is -1 and GENERAL_ERROR is 0, with the specific errors numbered one
/// to five.
/// </summary>
internal enum SaveErrorCode
{
    SUCCESS = -1,
    GENERAL_ERROR = 0,
    INSUFFICIENT_CUBES,
    INSUFFICIENT_CPU,
    TOO_MANY_WEAPON_TYPES,
    INVALID_CUBE_POSITION,
    MULTIPLE_PILOT_SEAT
}
