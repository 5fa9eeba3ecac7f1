// Stands in for the Unity engine API: assertions (a failed one is logged, as in the player).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsFalse(bool condition, string message = null)
		{
			if (condition)
				Debug.LogAssertion("Assertion failed. Value was True\nExpected: False" + (message == null ? "" : "\n" + message));
		}
	}
}
