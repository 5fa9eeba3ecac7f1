/*
 * Each frame, reads movement, jump and crouch from the CharacterInputWrapper and hands them to the
 * CharacterMotorEx on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterInputWrapper))]
[AddComponentMenu("Character/FPS Input Controller")]
public sealed class FPSInputControllerEx : MonoBehaviour
{
	private CharacterInputWrapper _input;
	private CharacterMotorEx _motor;

	private void Awake()
	{
		_input = GetComponent<CharacterInputWrapper>();
		_motor = GetComponent<CharacterMotorEx>();
	}

	private void Update()
	{
		Vector3 directionVector = new Vector3(_input.horizontalAxis, 0f, _input.verticalAxis);
		// Normalizes the direction, then scales it by its length capped at 1. Diagonal input
		// (1,0,1), of length 1.41, becomes length 1, while weaker input keeps its size. The zero
		// check avoids dividing by zero.
		if (directionVector != Vector3.zero)
		{
			float num = directionVector.magnitude;
			directionVector /= num;
			num = Mathf.Min(1f, num);
			directionVector *= num;
		}
		_motor.InputMoveDirection = directionVector;
		_motor.InputJump = _input.jump;
		_motor.InputCrouch = _input.crouch;
	}
}
