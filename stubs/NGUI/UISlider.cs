// Stand-in for NGUI's UISlider: holds its value; moving the thumb is a no-op.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public float value;

	public void ForceUpdate()
	{
	}
}
