/*
 * Registers itself as a priority tickable at Start, then copies NetworkTime.FloatTime into the
 * injected server-time client every tick.
 */
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

public sealed class ServerTimeClientTicker : MonoBehaviour, ITickable
{
	[Inject]
	public IServerTimeClient serverTime { private get; set; }

	void Start()
	{
		TickBehaviour.Instance.AddPriority(this);
	}

	public void Tick(float deltaSec)
	{
		serverTime.time = NetworkTime.FloatTime;
	}
}
