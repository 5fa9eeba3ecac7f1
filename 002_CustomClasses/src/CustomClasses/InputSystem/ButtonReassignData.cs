using System.Reflection;
using System.Text;
using CustomClasses.Utils;
using Rewired;

namespace CustomClasses.InputSystem
{
	/// <summary>
	/// One binding of an action: the action and the element it is bound to, if any.
	/// </summary>
	internal class ButtonReassignData
	{
		readonly InputAction _action;
		readonly ActionElementMap _element;

		public ButtonReassignData(InputAction action, ActionElementMap element)
		{
			_action = action;
			_element = element;
		}

		public string ActionStringId()
		{
			return _action.GetField<string>("_name");
		}

		/// <summary>
		/// The bound key's name in words, "BackQuote" as "Back Quote"; empty when unbound.
		/// </summary>
		public string ActionsToString()
		{
			if (_element == null)
				return string.Empty;

			var key = (KeyboardKeyCode)typeof(ActionElementMap)
				.GetField("_keyboardKeyCode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_element);
			if (key == KeyboardKeyCode.None)
				return string.Empty;

			string name = key.ToString();
			var words = new StringBuilder(name.Length + 4);
			for (int i = 0; i < name.Length; i++)
			{
				if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
					words.Append(' ');
				words.Append(name[i]);
			}
			return words.ToString();
		}
	}
}
