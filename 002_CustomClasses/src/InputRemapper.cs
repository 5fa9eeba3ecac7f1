using UnityEngine;

/// <summary>
/// Reads the player's input by action name, so that remapped keys reach every caller the same way.
/// </summary>
public sealed class InputRemapper
{
	public static readonly InputRemapper Instance = new InputRemapper();

	InputRemapper()
	{
	}

	public float GetAxis(string action)
	{
		return Input.GetAxis(action);
	}

	public bool GetButton(string action)
	{
		return Input.GetButton(action);
	}

	public bool GetButtonDown(string action)
	{
		return Input.GetButtonDown(action);
	}

	public bool GetButtonUp(string action)
	{
		return Input.GetButtonUp(action);
	}

	public bool GetKeyboardKey(KeyCode key)
	{
		return Input.GetKey(key);
	}
}
