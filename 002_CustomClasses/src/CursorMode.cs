using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cursor lock as a stack of modes: screens push free or no-key-input mode and pop it when
/// they close; with nothing pushed the cursor is locked.
/// </summary>
public sealed class CursorMode : ICursorMode
{
	public const Mode LOCK = Mode.Lock;

	readonly List<Mode> _pushedModes = new List<Mode>();

	public Mode currentMode
	{
		get { return _pushedModes.Count > 0 ? _pushedModes[_pushedModes.Count - 1] : LOCK; }
	}

	public event Action<Mode> OnSwitch;

	public void PushFreeMode()
	{
		Push(Mode.Free);
	}

	public void PushNoKeyInputMode()
	{
		Push(Mode.LockNoKeyInput);
	}

	/// <summary>
	/// Pops the most recent push, whichever mode it was; nothing happens when nothing is pushed.
	/// </summary>
	public void PopFreeMode()
	{
		if (_pushedModes.Count == 0)
			return;

		_pushedModes.RemoveAt(_pushedModes.Count - 1);
		Apply();
	}

	void Push(Mode mode)
	{
		_pushedModes.Add(mode);
		Apply();
	}

	void Apply()
	{
		Mode mode = currentMode;
		Screen.lockCursor = mode != Mode.Free;
		if (OnSwitch != null)
			OnSwitch(mode);
	}
}
