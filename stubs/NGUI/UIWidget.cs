// Stand-in for NGUI's UIWidget: colour, alpha, size and depth are held; drawing is a no-op.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }

	// Left, bottom, right, top of the drawn area in local space.
	public Vector4 drawingDimensions { get { return new Vector4 { z = width, w = height }; } }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	public virtual void MakePixelPerfect()
	{
	}
}
