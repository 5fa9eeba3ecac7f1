/*
 * Voice-over manager that ignores every request to play an event.
 */
namespace Simulation
{
	internal class VOManagerMock : IVOManager
	{
		public void PlayVO(string eventName)
		{
		}
	}
}
