using UnityEngine;
using CustomClasses;
using Svelto.Context;

namespace CustomClasses.Graphical
{
	internal class Debug_EditorFlareControllerTest: IWaitForFrameworkInitialization 
	{
		/// <summary>
		/// Throws if no object named SunFlare is in the scene.
		/// </summary>
		public void OnFrameworkInitialized() // debug to turn off sun flare for in editor missions
		{
			GameObject obj = GameObject.Find("SunFlare");
			obj.SetActive(false);
		}
	}
}
