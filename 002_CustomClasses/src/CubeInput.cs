/*
 * Converts the machine's control source into per-axis values and direction flags. Awake starts a
 * TaskRunner coroutine that each frame copies forward, turning, vertical and button state from the
 * nearest IMachineControl on an ancestor. Until one is found all values read zero or false and the
 * search repeats every frame. ToggleDirection flips the sign of forward or turning input, and
 * Reset clears both flips.
 */
using System.Collections;

using UnityEngine;

internal sealed class CubeInput : MonoBehaviour
{
	private float _forward;

	private float _right;

	private float _up;

	private bool _fire;

	private bool _fire2;

	private bool _pulseAR;

	private bool _lightToggle;

	private bool _toggleForwardInput;

	private bool _toggleTurningInput;

	private Transform T;

	public IMachineControl inputWrapper;

	public float ForwardInput
	{
		get
		{
			return this._forward;
		}
	}

	public float SidewaysInput
	{
		get
		{
			return this._right;
		}
	}

	public bool Forward
	{
		get
		{
			return this._forward > 0f;
		}
	}

	public bool Back
	{
		get
		{
			return this._forward < 0f;
		}
	}

	public bool Right
	{
		get
		{
			return this._right > 0f;
		}
	}

	public bool Left
	{
		get
		{
			return this._right < 0f;
		}
	}

	public bool Up
	{
		get
		{
			return this._up > 0f;
		}
	}

	public bool Down
	{
		get
		{
			return this._up < 0f;
		}
	}

	public bool Fire
	{
		get
		{
			return this._fire;
		}
	}

	public bool Fire2
	{
		get
		{
			return this._fire2;
		}
	}

	public bool LightToggle
	{
		get
		{
			return this._lightToggle;
		}
	}

	public bool PulseAR
	{
		get
		{
			return this._pulseAR;
		}
	}

	public bool ToggleForwardInput
	{
		get
		{
			return this._toggleForwardInput;
		}
	}

	public bool ToggleTurningInput
	{
		get
		{
			return this._toggleTurningInput;
		}
	}

	/// <summary>
	/// Maps a face to its direction flag; any other face reads false.
	/// </summary>
	public bool this[CubeFace face]
	{
		get
		{
			switch (face)
			{
				case CubeFace.Back:
					return this.Back;
				case CubeFace.Front:
					return this.Forward;
				case CubeFace.Left:
					return this.Left;
				case CubeFace.Right:
					return this.Right;
				case CubeFace.Up:
					return this.Up;
				case CubeFace.Down:
					return this.Down;
				default:
					return false;
			}
		}
	}

	private void Awake()
	{
		this.T = base.transform;
		TaskRunner.Instance.Run(this.UpdateInput());
	}

	private void FindInputWrapper()
	{
		if (this.T != null)
		{
			// Searches from the parent upward and stops at the nearest ancestor with an
			// IMachineControl component.
			for (Transform transform = this.T.parent; transform != null && this.inputWrapper == null; transform = transform.parent)
			{
				MonoBehaviour[] components = transform.GetComponents<MonoBehaviour>();
				foreach (MonoBehaviour monoBehaviour in components)
				{
					if (monoBehaviour is IMachineControl)
					{
						this.inputWrapper = (monoBehaviour as IMachineControl);
						break;
					}
				}
			}
		}
	}

	private IEnumerator UpdateInput()
	{
		// A destroyed transform compares equal to null, which ends the loop.
		while (this.T != null)
		{
			if (this.inputWrapper == null)
			{
				this.FindInputWrapper();
				this._forward = 0f;
				this._right = 0f;
				this._up = 0f;
				this._fire = false;
				this._fire2 = false;
				this._pulseAR = false;
				this._lightToggle = false;
			}
			else
			{
				this._forward = this.inputWrapper.forwardAxis;
				this._right = this.inputWrapper.horizontalAxis;
				// Flips are applied after each read, so toggles affect every later frame until
				// toggled back or Reset.
				if (this._toggleForwardInput)
				{
					this._forward *= -1f;
				}
				if (this._toggleTurningInput)
				{
					this._right *= -1f;
				}
				if (this.inputWrapper.moveUpwards)
				{
					this._up = 1f;
				}
				else if (this.inputWrapper.moveDown)
				{
					this._up = -1f;
				}
				else
				{
					this._up = 0f;
				}
				// Fire counts as pressed above 0.001.
				this._fire = (this.inputWrapper.fire1 > 0.001f);
				this._fire2 = (this.inputWrapper.fire2 > 0.001f);
				this._pulseAR = this.inputWrapper.pulseAR;
				this._lightToggle = this.inputWrapper.toggleLight;
			}
			// Yielding null polls once per frame.
			yield return null;
		}
	}

	public void Reset()
	{
		this._toggleForwardInput = false;
		this._toggleTurningInput = false;
	}

	public void ToggleDirection(bool motorised, bool steering)
	{
		if (motorised)
		{
			this._toggleForwardInput = !this._toggleForwardInput;
		}
		if (steering)
		{
			this._toggleTurningInput = !this._toggleTurningInput;
		}
	}

	/// <summary>
	/// Also clears the source's flag so the next poll does not read it back; needs inputWrapper to
	/// be found first.
	/// </summary>
	public void ClearPulseAR()
	{
		this.inputWrapper.pulseAR = false;
		this._pulseAR = false;
	}
}
