using System.Collections.Generic;

namespace CustomClasses.InputSystem
{
	/// <summary>
	/// The bindings of one action category, numbered from 0: three per action, keyboard, mouse
	/// and joystick in that order.
	/// </summary>
	internal class ButtonActionMap
	{
		public Dictionary<int, ButtonReassignData> map = new Dictionary<int, ButtonReassignData>();
	}
}
