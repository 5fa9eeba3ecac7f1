/*
 * IPauseManager that ignores the flag and always resets Time.timeScale to 1.
 */
using UnityEngine;

internal sealed class PauseManagerMock : IPauseManager
{
	public void Pause(bool pause)
	{
		Time.timeScale = 1;
	}
}
