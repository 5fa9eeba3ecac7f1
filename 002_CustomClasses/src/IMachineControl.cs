/// <summary>
/// Exposes axis, mouse and fire values as floats and other flags as bools; pulseAR is the only
/// writable one.
/// </summary>
public interface IMachineControl
{
    float horizontalAxis { get; }
    float forwardAxis { get; }
    bool moveUpwards { get; }
    bool moveDown { get; }

    float mouseX { get; }
    float mouseY { get; }

    float fire1 { get; }
    float fire2 { get; }

    bool pulseAR { get; set; }

    bool toggleLight { get; }
}
