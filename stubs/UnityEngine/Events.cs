// Stands in for the Unity engine API: serialisable events (their listeners are the persistent calls that a scene or prefab sets, copied with its object).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> persistentCalls = new List<UnityAction>();

		// A call that the scene data sets: a copy of the object calls the copy of its target.
		public void AddPersistentListener(UnityAction call) => persistentCalls.Add(call);

		public void Invoke()
		{
			foreach (UnityAction call in persistentCalls)
				call();
		}

		internal UnityEvent Copy(Dictionary<Object, Object> map)
		{
			UnityEvent copy = (UnityEvent)MemberwiseClone();
			copy.persistentCalls = persistentCalls.ConvertAll(call => call.Target is Object target && map.TryGetValue(target, out Object mapped)
				? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method) : call);
			return copy;
		}
	}
}
