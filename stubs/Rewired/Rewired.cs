// Stand-in for Rewired's input configuration data (actions, categories, maps), kept in the private fields the game's injector reads by name.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Rewired
{
	public enum InputActionType
	{
		Axis,
		Button
	}

	public enum ControllerElementType
	{
		Axis,
		Button
	}

	public enum KeyboardKeyCode
	{
		None,
		Tab,
		Space,
		BackQuote,
		C,
		E,
		G,
		R,
		X,
		Z,
		UpArrow,
		DownArrow,
		End,
		F2,
		LeftControl
	}

	public class InputAction
	{
		int _id;
		string _name;
		string _descriptiveName;
		InputActionType _type;
		int _behaviorId;
		bool _userAssignable;
		int _categoryId;

		public int id { get { return _id; } }
		public int categoryId { get { return _categoryId; } }
	}

	public class InputCategory
	{
		int _id;
		string _name;
		string _descriptiveName;
		bool _userAssignable;
	}

	public class InputMapCategory
	{
		int _id;
		string _name;
		string _descriptiveName;
		bool _userAssignable;
	}

	public class InputBehavior
	{
	}

	public class InputLayout
	{
	}

	public class ActionElementMap
	{
		int _actionId;
		int _actionCategoryId;
		ControllerElementType _elementType;
		int _elementIdentifierId;
		KeyboardKeyCode _keyboardKeyCode;

		public int actionId { get { return _actionId; } }

		public ActionElementMap(int actionId, ControllerElementType elementType, int elementIdentifierId)
		{
			_actionId = actionId;
			_elementType = elementType;
			_elementIdentifierId = elementIdentifierId;
		}
	}
}

namespace Rewired.Data
{
	using Rewired.Data.Mapping;

	public class UserData
	{
		List<Player_Editor> players = new List<Player_Editor>();
		List<InputAction> actions = new List<InputAction>();
		List<InputBehavior> inputBehaviors = new List<InputBehavior>();
		List<InputCategory> actionCategories = new List<InputCategory>();
		List<InputLayout> keyboardLayouts = new List<InputLayout>();
		List<ControllerMap_Editor> keyboardMaps = new List<ControllerMap_Editor>();
		List<ControllerMap_Editor> mouseMaps = new List<ControllerMap_Editor>();
		List<ControllerMap_Editor> joystickMaps = new List<ControllerMap_Editor>();
		List<InputMapCategory> mapCategories = new List<InputMapCategory>();
		ActionCategoryMap actionCategoryMap = new ActionCategoryMap();

		ReadOnlyCollection<InputAction> Actions_readOnly { get; set; }
		ReadOnlyCollection<ControllerMap_Editor> KeyboardMaps_readOnly { get; set; }
	}

	public class Player_Editor
	{
		public int id;
		public List<Mapping> defaultKeyboardMaps = new List<Mapping>();
		public List<Mapping> defaultMouseMaps = new List<Mapping>();
		public List<Mapping> defaultJoystickMaps = new List<Mapping>();

		public class Mapping
		{
			public bool enabled;
			public int categoryId;
			public int layoutId;

			public Mapping(bool enabled, int categoryId, int layoutId)
			{
				this.enabled = enabled;
				this.categoryId = categoryId;
				this.layoutId = layoutId;
			}
		}
	}
}

namespace Rewired.Data.Mapping
{
	public class ControllerMap_Editor
	{
		public int id;
		public int categoryId;
		public List<ActionElementMap> actionElementMaps = new List<ActionElementMap>();
	}

	public class ActionCategoryMap
	{
		List<Entry> list = new List<Entry>();

		public int IndexOfCategory(int categoryId)
		{
			return list.FindIndex(e => e.categoryId == categoryId);
		}

		public void AddCategory(int categoryId)
		{
			list.Add(new Entry(categoryId));
		}

		public void AddAction(int categoryId, int actionId)
		{
			list[IndexOfCategory(categoryId)].actionIds.Add(actionId);
		}

		public class Entry
		{
			public int categoryId;
			public List<int> actionIds = new List<int>();

			public Entry(int categoryId)
			{
				this.categoryId = categoryId;
			}
		}
	}
}
