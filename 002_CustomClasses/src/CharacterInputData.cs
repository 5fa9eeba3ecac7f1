/*
 * Holds input values for character and editing axes in float arrays indexed by the axis enum
 * value, plus an immutable snapshot of one mouse button event with its state and position.
 */
using UnityEngine;

public sealed class InputCharacterData
{
	/// <summary>
	/// One slot per CharacterInputAxis member; casting an axis to int as the index assumes the
	/// members' values run from 0 to count minus 1.
	/// </summary>
	public float[] data = new float[System.Enum.GetValues(typeof(CharacterInputAxis)).Length];

	public InputCharacterData()
	{
		foreach (int i in System.Enum.GetValues(typeof(CharacterInputAxis)))
		{
			data[i] = 0f;
		}
	}

	public float this[CharacterInputAxis axis]
	{
		get
		{
			return data[(int)axis];
		}
		set
		{
			data[(int)axis] = value;
		}
	}

	/// <summary>
	/// Integer indexer for callers that loop over axes by number; it has no range check beyond the
	/// array's own.
	/// </summary>
	public float this[int axis]
	{
		get
		{
			return data[axis];
		}
		set
		{
			data[axis] = value;
		}
	}

	public void Set(CharacterInputAxis axis, float val)
	{
		data[(int)axis] = val;
	}
}

public sealed class InputEditingData
{
	public float[] data = new float[System.Enum.GetValues(typeof(CharacterInputAxis)).Length];

	public InputEditingData()
	{
		foreach (int i in System.Enum.GetValues(typeof(EditingInputAxis)))
		{
			data[i] = 0f;
		}
	}

	public float this[EditingInputAxis axis]
	{
		get
		{
			return data[(int)axis];
		}
		set
		{
			data[(int)axis] = value;
		}
	}

	public void Set(EditingInputAxis axis, float val)
	{
		data[(int)axis] = val;
	}
}

public struct InputMouseData
{
	public MouseButton button { get; private set; }
	public MouseButtonState state { get; private set; }
	public Vector2 pos { get; private set; }

	public InputMouseData(MouseButton _button, MouseButtonState _state, Vector2 _mousePos)
	{
		button = _button;
		state = _state;
		pos = _mousePos;
	}
}
