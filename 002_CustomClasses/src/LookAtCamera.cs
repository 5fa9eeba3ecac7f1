/*
 * Keeps the object turned toward the highest-depth perspective camera found at start.
 */
using UnityEngine;

public sealed class LookAtCamera : MonoBehaviour
{
	public bool flipAroundYAxis = true;

	public bool lockY = false;

	Transform CameraT;
	Transform T;

	void Start()
	{
		float maxDepth = 0;
		var cameras = Camera.allCameras;
		foreach ( Camera camera in cameras )
		{
			if ( camera.isOrthoGraphic )
				continue;
			// Orthographic cameras are skipped; the first perspective camera is taken, then
			// replaced by any with greater depth.
			if ( CameraT == null || camera.depth > maxDepth )
			{
				CameraT = camera.transform;
				maxDepth = camera.depth;
			}
		}
		T = transform;
	}

	void Update()
	{
		T.LookAt( CameraT.position, Vector3.up );
		// Turns the result 180 degrees about world up.
		if ( flipAroundYAxis )
			T.rotation = Quaternion.Euler( 0, 180, 0 ) * T.rotation;

		// Keeps only the yaw, so the object never tilts.
		if ( lockY )
			T.rotation = Quaternion.Euler( 0f, T.rotation.eulerAngles.y, 0f );
	}
}
