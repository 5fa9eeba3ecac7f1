/*
 * Builds, on first use, a map from action string ids to their bound key names using the Rewired
 * remap helper. Lookups return readable fallbacks.
 */
using System;
using System.Collections.Generic;

namespace CustomClasses.InputSystem
{
	internal class InputBindingReader
	{
		bool _isInitialized;

		ButtonRemapHelperRewired _buttonRemapHelper;

		public Dictionary<string, string> _keyDictionary;

		private void TryInitialize()
		{
			if (_isInitialized == true)
				return;

			try
			{
				_buttonRemapHelper = new ButtonRemapHelperRewired();
				Dictionary<int, ButtonActionMap> dictionary = _buttonRemapHelper.GenerateButtonActionMaps();
				if (_keyDictionary == null)
				{
					_keyDictionary = new Dictionary<string, string>();
				}
				else
				{
					_keyDictionary.Clear();
				}
				InitializeDictionary(dictionary);
			}
			catch (System.Exception e)
			{
				Utility.Console.LogError(e);
			}
			_isInitialized = true; // better to err on side of avoiding continuous exceptions
		}

		private void InitializeDictionary(Dictionary<int, ButtonActionMap> categories)
		{
			foreach (KeyValuePair<int, ButtonActionMap> entry in categories)
			{
				Dictionary<int, ButtonReassignData> categoryMap = entry.Value.map;
				// Reads the entries keyed 0, 3, 6 and so on below the count. A later category
				// overwrites an earlier one with the same action id.
				for (int i = 0; i < categoryMap.Count; i += 3)
				{
					_keyDictionary[categoryMap[i].ActionStringId()] = categoryMap[i].ActionsToString();
				}
			}
		}

		internal void ReInitialize()
		{
			// Only clears the flag; the dictionary is cleared and rebuilt on the next Get.
			_isInitialized = false;
		}

		public string Get(string actionStringId)
		{
			try
			{
				TryInitialize();
				// An unknown id throws here and is caught below, which returns "unknown"; an empty
				// binding returns "UNASSIGNED".
				string actionKey = _keyDictionary[actionStringId];
				if (string.IsNullOrEmpty(actionKey))
				{
					actionKey = "UNASSIGNED";
				}
				else if (actionKey == "Back Quote")
				{
					actionKey = "Back Quote (tilde)";
				}
				return actionKey;
			}
			catch (Exception e)
			{
				Utility.Console.LogError(e);
			}
			return "unknown";
		}
	}
}
