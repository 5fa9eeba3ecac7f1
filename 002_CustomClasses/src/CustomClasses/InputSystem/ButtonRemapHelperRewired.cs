using System.Collections.Generic;
using CustomClasses.Utils;
using Rewired;
using Rewired.Data;
using Rewired.Data.Mapping;

namespace CustomClasses.InputSystem
{
	/// <summary>
	/// Reads the bindings out of the loaded Rewired data, by action category.
	/// </summary>
	internal class ButtonRemapHelperRewired
	{
		public Dictionary<int, ButtonActionMap> GenerateButtonActionMaps()
		{
			var categories = new Dictionary<int, ButtonActionMap>();

			InputManager manager = UnityEngine.Object.FindObjectOfType<InputManager>();
			if (manager == null)
				return categories;

			UserData userData = manager.userData;
			List<InputAction> actions = userData.GetField<List<InputAction>>("actions");
			List<ControllerMap_Editor> keyboardMaps = userData.GetField<List<ControllerMap_Editor>>("keyboardMaps");
			List<ControllerMap_Editor> mouseMaps = userData.GetField<List<ControllerMap_Editor>>("mouseMaps");
			List<ControllerMap_Editor> joystickMaps = userData.GetField<List<ControllerMap_Editor>>("joystickMaps");

			foreach (InputAction action in actions)
			{
				ButtonActionMap category;
				if (categories.TryGetValue(action.categoryId, out category) == false)
				{
					category = new ButtonActionMap();
					categories.Add(action.categoryId, category);
				}

				Dictionary<int, ButtonReassignData> map = category.map;
				map[map.Count] = new ButtonReassignData(action, FindElement(keyboardMaps, action));
				map[map.Count] = new ButtonReassignData(action, FindElement(mouseMaps, action));
				map[map.Count] = new ButtonReassignData(action, FindElement(joystickMaps, action));
			}

			return categories;
		}

		static ActionElementMap FindElement(List<ControllerMap_Editor> maps, InputAction action)
		{
			foreach (ControllerMap_Editor controllerMap in maps)
				foreach (ActionElementMap element in controllerMap.actionElementMaps)
					if (element.actionId == action.id)
						return element;

			return null;
		}
	}
}
