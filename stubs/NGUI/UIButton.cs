// Stand-in for NGUI's UIButton: enabled flag and tween target; clicks come from no device here.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public bool isEnabled = true;

	public void ManualInit(GameObject target, UIWidget widget)
	{
		tweenTarget = target;
		defaultColor = widget.color;
	}
}
