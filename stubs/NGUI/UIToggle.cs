// Stand-in for NGUI's UIToggle: an on/off value; toggles sharing a non-zero group are exclusive.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> _list = new List<UIToggle>();

	public int group;

	bool _value;

	public bool value
	{
		get { return _value; }
		set
		{
			_value = value;
			if (value && group != 0)
				foreach (UIToggle toggle in _list)
					if (toggle != this && toggle.group == group)
						toggle._value = false;
		}
	}

	public static UIToggle GetActiveToggle(int group)
	{
		return _list.Find(t => t.group == group && t._value);
	}

	void OnEnable()
	{
		_list.Add(this);
	}

	void OnDisable()
	{
		_list.Remove(this);
	}
}
