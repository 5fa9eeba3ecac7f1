// Stands in for the Unity engine API: serialisable events (their listeners are set in scene files, which the stand-in has none of).
namespace UnityEngine.Events
{
	public class UnityEvent
	{
		public void Invoke() { }
	}
}
