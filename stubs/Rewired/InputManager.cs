// Stand-in for Rewired's input manager, the scene object that holds the loaded input data; a script of the game's assembly, as the library ships it.
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
		public UserData userData = new UserData();

		// Kept across scene loads, as the input manager's own setting does.
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
