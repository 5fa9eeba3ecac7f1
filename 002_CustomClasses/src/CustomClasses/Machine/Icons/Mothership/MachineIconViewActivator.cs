namespace CustomClasses.Machine.Icons.Mothership;

using System;
using UnityEngine;

internal class MachineIconViewActivator : MonoBehaviour
{
	//to avoid that we initiate multiple components per frame - perf boost
	internal static int LastActivationFrame;
	/// <summary>
	/// Visible when the absolute world x is within screen width times this factor; at 1920 pixels
	/// wide that is about 2.69.
	/// </summary>
	const float SCREEN_MULT = 0.0014f;
	MachineIconsDatabase _db;
	GameObject _buttonGobj;
	Transform _buttonT;
	bool _shouldInitiateOnViewed;
	uint _mySlot;
	Action<uint, GameObject> _initAction;
	float _prevAbsPositionX;

	void OnDestroy()
	{
		_initAction = null;
		_db.OnCreateNewIcon -= HandleNewIcon;
	}

	internal void Initialize(uint slot, GameObject button, MachineIconsDatabase db, Action<uint, GameObject> initAction)
	{
		_mySlot = slot;
		_buttonGobj = button;
		_buttonT = button.transform;
		_db = db;
		_initAction = initAction;
		// The discard only asks whether a slot has an icon; its source does not matter here.
		if (db.HasIconOrFileExistsForSlot(slot, out _))
		{
			//initiate on view
			_shouldInitiateOnViewed = true;
		}
		else
		{
			//wait until the icon has been made on the variant screen
			db.OnCreateNewIcon += HandleNewIcon;
		}
	}

	void HandleNewIcon(uint iconSlot, Texture2D iconTexture)
	{
		if (iconSlot == _mySlot)
		{
			//the icon is ready - we should initiate when we're scrolled onto the screen:
			_shouldInitiateOnViewed = true;
			// Forces the next Update to re-check even if the button has not moved.
			_prevAbsPositionX = -1;
			_db.OnCreateNewIcon -= HandleNewIcon;
		}
	}

	void Update()
	{
		if (LastActivationFrame == TimeC.framesSinceSceneStart)
		{
			//somebody got activated in this frame already, skip
			return;
		}
		
		int screenWidth = Screen.width;
		float maxOffset = screenWidth * SCREEN_MULT;

		var pos = _buttonT.position;
		float absPosition = Mathf.Abs(pos.x);

		// Only re-checks when the position changes, so a still button that is not yet visible
		// costs little.
		if (absPosition != _prevAbsPositionX)
		{
			if (absPosition <= maxOffset && _shouldInitiateOnViewed)
			{
				//we are getting visible and should initiate:
				_initAction?.Invoke(_mySlot, _buttonGobj);
				_initAction = null;
				
				LastActivationFrame = TimeC.framesSinceSceneStart; //disable other components of this type from initiating - avoids peaks where we initiate many in the same frame (perfomance enhancement)
				// The component removes itself, so it activates at most once.
				Destroy(this);
			}
			else
			{
				// The position is not recorded on success, since the component is destroyed.
				_prevAbsPositionX = absPosition;
			}
		}
	}
}
