/*
 * Once started, reacts to every cursor mode switch by enabling child components in Lock mode and
 * disabling them otherwise, after first calling the enable or disable method on those that
 * implement IHandleGUIDisabler.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class DisableOnGUIOpen : MonoBehaviour
{
	[Inject]
	public ICursorMode cursorMode { private get; set; }

	private void Start()
	{
		this.cursorMode.OnSwitch += this.OnCursorModeChanged;
	}

	private void OnDestroy()
	{
		if (this.cursorMode != null)
		{
			this.cursorMode.OnSwitch -= this.OnCursorModeChanged;
		}
	}

	private void OnCursorModeChanged(Mode mode)
	{
		MonoBehaviour[] componentsInChildren = base.GetComponentsInChildren<MonoBehaviour>();
		MonoBehaviour[] array = componentsInChildren;
		foreach (MonoBehaviour monoBehaviour in array)
		{
			if (monoBehaviour is IHandleGUIDisabler)
			{
				IHandleGUIDisabler handleGUIDisabler = monoBehaviour as IHandleGUIDisabler;
				if (mode == Mode.Lock)
				{
					handleGUIDisabler.OnGUIEnable();
				}
				else
				{
					handleGUIDisabler.OnGUIDisable();
				}
			}
			// Objects tagged AvatarCamera keep their state; this component is in the list too, but
			// disabling it keeps the subscription.
			if (monoBehaviour.tag != "AvatarCamera")
			{
				monoBehaviour.enabled = (mode == Mode.Lock);
			}
		}
	}
}
