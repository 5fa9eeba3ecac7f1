/*
 * Draws a beam between two points that stays turned toward the main camera and drives a child
 * TextureScroller from 0 toward 1 over a set time, then deactivates its GameObject. Fire places,
 * sizes and activates the beam, and Update then advances the scroll each frame.
 */
using UnityEngine;

/// <summary>
/// Make sure the textures are in the correct order. As in, the last texture has a transition between light to dark
/// </summary>
public sealed class FadeBeamProjectile : MonoBehaviour 
{
	void Awake()
	{
		camTransform = Camera.main.transform;
		_scroller = GetComponentInChildren<TextureScroller>();
    }

	void Start () 
	{
		_creationTime = Time.timeSinceLevelLoad;
	}

	public void Fire(Vector3 startPos, Vector3 endPos, float time)
	{
        Transform trans = transform;

        _endPos = endPos;
        trans.position = startPos;
        Vector3 forward = camTransform.position - trans.position;
        // The direction to the camera is the up hint, so local z points at the end point while
        // local y turns toward the camera.
        trans.LookAt(_endPos, forward);
		float length = Vector3.Distance(startPos, endPos);
        
		// set transition time:
		_transitionTime = time;

		// preserve xy
		trans.localScale = new Vector3(trans.localScale.x, trans.localScale.y, length);
        
		_creationTime = Time.timeSinceLevelLoad;

		gameObject.SetActive(true);
	}

	void Update () 
	{
        Transform trans = transform;

        if (trans == null)
        {
            _scroller.scrollAmount = 0;
            DestroyOurself();
            return;
        }

        Vector3 forward = camTransform.position - trans.position;
        trans.LookAt(_endPos, forward);
		float timeFromCreation = Time.timeSinceLevelLoad - _creationTime;
		if (timeFromCreation < _transitionTime)
		{
			// For example, 0.1 s into a 0.4 s transition gives a scroll amount of 0.25.
			_scroller.scrollAmount = timeFromCreation / _transitionTime;
		}
		else
		{
			_scroller.scrollAmount = 0f;
			DestroyOurself();
		}
	}

	void DestroyOurself()
	{
		gameObject.SetActive(false);
	}

	#region Private Members
	Vector3 _endPos;
	float _creationTime;
	float _transitionTime = .4f;
	TextureScroller _scroller;
	Transform camTransform;
	#endregion
}
