/*
 * Every frame, copies AnimColor onto the target widget, which Awake takes from this object if none
 * is assigned.
 */
using UnityEngine;

public sealed class NGWidgetColorAnimator : MonoBehaviour, IDontInject
{
	public UIWidget TargetWidget;
	public Color AnimColor = Color.white;

	private void Awake()
	{
		if (TargetWidget == null)
			TargetWidget = GetComponent<UIWidget>();
	}

	private void Update()
	{
		if (TargetWidget != null)
			TargetWidget.color = AnimColor;
	}
}
