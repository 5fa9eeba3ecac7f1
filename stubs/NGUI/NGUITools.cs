// Stand-in for NGUITools: finds the camera that draws a given layer.
using UnityEngine;

public static class NGUITools
{
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera cam in Camera.allCameras)
			if ((cam.cullingMask & (1 << layer)) != 0)
				return cam;
		return null;
	}
}
