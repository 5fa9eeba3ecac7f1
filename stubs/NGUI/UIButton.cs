// Stand-in for NGUI's UIButton: enabled flag, tween target and click handlers; a click is the OnClick message UICamera sends.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public bool isEnabled = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void ManualInit(GameObject target, UIWidget widget)
	{
		tweenTarget = target;
		defaultColor = widget.color;
	}

	void OnClick()
	{
		if (current != null || !isEnabled)
			return;
		current = this;
		foreach (EventDelegate del in onClick)
			del.Execute();
		current = null;
	}
}
