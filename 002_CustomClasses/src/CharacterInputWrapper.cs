using UnityEngine;

/// <summary>
/// The garage character's movement input, read each frame from the player's controls.
/// </summary>
public sealed class CharacterInputWrapper : MonoBehaviour
{
	public float horizontalAxis { get; private set; }
	public float verticalAxis { get; private set; }
	public bool jump { get; private set; }
	public bool crouch { get; private set; }

	void Update()
	{
		horizontalAxis = InputRemapper.Instance.GetAxis("Horizontal");
		jump = InputRemapper.Instance.GetButton("Jump");
		crouch = InputRemapper.Instance.GetButton("Crouch");
		verticalAxis = InputRemapper.Instance.GetAxis("Vertical");
	}
}
