// Stand-in for NGUI's UIScrollView: re-laying out its content is a no-op.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void UpdatePosition()
	{
	}

	public void UpdateScrollbars()
	{
	}
}
