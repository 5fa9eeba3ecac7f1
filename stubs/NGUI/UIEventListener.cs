// Stand-in for NGUI's UIEventListener: calls the select handler on the OnSelect message; no device events reach it here.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	public BoolDelegate onSelect;

	// The message NGUI sends when focus moves to or from this object.
	void OnSelect(bool selected)
	{
		if (onSelect != null)
			onSelect(gameObject, selected);
	}
}
