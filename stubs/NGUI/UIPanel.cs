// Stand-in for NGUI's UIPanel: alpha and clip region are held; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;

	// Centre x, y and size z, w of the clipped area, in the panel's local space.
	public Vector4 finalClipRegion { get; set; }

	public Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f;
			float x1 = x0 + r.z, y1 = y0 + r.w;
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(x0, y0, 0f)),
				transform.TransformPoint(new Vector3(x0, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y0, 0f))
			};
		}
	}
}
