// Stand-in for NGUI's UIInput: text value, label, limit and submit handlers; no keyboard feeds it here.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	static UIInput _selection;

	public UILabel label;
	public int characterLimit;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public string value = "";

	// Moving focus tells the old field OnSelect(false) and the new one OnSelect(true).
	public static UIInput selection
	{
		get { return _selection; }
		set
		{
			if (_selection == value)
				return;
			UIInput old = _selection;
			_selection = value;
			if (old != null)
				old.gameObject.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null)
				value.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value)
				selection = this;
			else if (selection == this)
				selection = null;
		}
	}

	public void Submit()
	{
		current = this;
		foreach (EventDelegate del in onSubmit)
			del.Execute();
		current = null;
	}
}
