/*
 * Re-locks the cursor whenever the application regains focus, if the injected cursor mode is LOCK
 * or none was injected.
 */
using System.Collections;
using Svelto.IoC;
using UnityEngine;

public sealed class ForceCursorLock : MonoBehaviour
{
	[Inject(true)]
	public ICursorMode cursorMode
	{
		private get;
		set;
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus && (cursorMode == null || cursorMode.currentMode == CursorMode.LOCK))
		{
			StartCoroutine(ForceLock());
		}
	}

	private IEnumerator ForceLock()
	{
		// Locks again at two consecutive frame ends.
		for (int counter = 2; counter > 0; counter--)
		{
			Screen.lockCursor = true;
			yield return WaitCache.WaitForEndOfFrame();
		}
	}
}
