using UnityEngine;

/// <summary>
/// The local player's machine input, set by the local input handling and read by the machine.
/// </summary>
public sealed class MachineInputWrapperLocal : MonoBehaviour, IMachineControl
{
	public float horizontalAxis { get; set; }
	public float forwardAxis { get; set; }
	public bool moveUpwards { get; set; }
	public bool moveDown { get; set; }
	public float mouseX { get; set; }
	public float mouseY { get; set; }
	public float fire1 { get; set; }
	public float fire2 { get; set; }
	public bool pulseAR { get; set; }
	public bool toggleLight { get; set; }
}
