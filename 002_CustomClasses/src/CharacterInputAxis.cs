public enum CharacterInputAxis : int
{
    /// <summary>
    /// RELOAD_UNUSED keeps slot 12 occupied, so the axes after it keep their numbers.
    /// </summary>
    HORIZONTAL = 0,
    VERTICAL = 1,
    JUMP = 2,
    CROUCH = 3,
    MOUSE_X = 4,
    MOUSE_Y = 5,
    FIRE_1 = 6,
    FIRE_2 = 7,
    ZOOM_IN_OUT = 8,
    PULSE_AR = 9,
    TOGGLE_LIGHT = 10,
    SPOT = 11,
    RELOAD_UNUSED = 12,
    SELECT_CUBE = 13,
    FIRE_DAMAGE_SIM = 14,
    RELOAD_RAIL = 15,
    TOGGLE_NANO_SMART_AIM = 16,
    TOGGLE_WALKER_LEG_STATE = 17,
    TOGGLE_CAMERA_CUBE = 18,
}
