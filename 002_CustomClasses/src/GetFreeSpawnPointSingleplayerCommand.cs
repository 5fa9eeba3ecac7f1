/*
 * Answers a single-player spawn request. Inject stores the request, and Execute asks the spawn
 * point manager for the next free spawn point for team 0, passing the request's megabot value. It
 * then sends that point's position and rotation, the sender id and PROTECTION_TIME back to the
 * requesting player. Inject must run before Execute, because GetFreeSpawnPoint reads _dependency.
 */
using UnityEngine;

using Svelto.Command;
using Svelto.IoC;

internal class GetFreeSpawnPointSingleplayerCommand : ICommand, IInjectableCommand
{
	const double PROTECTION_TIME = 11;
	const int PLAYER_TEAM_ID = 0;

	SpawnPointRequestDependency _dependency;

	[Inject(true)]
	public ISpawnPointManager spawnPointManager { private get; set; }
	[Inject(true)]
	public INetworkEventManagerServer networkEventManagerServer { get; set; }

	public ICommand Inject<T> (T dependency)
	{
		// The as cast gives null for any other dependency type, and GetFreeSpawnPoint would then
		// throw when it reads _dependency.
		_dependency = dependency as SpawnPointRequestDependency;

		return this;
	}

	public void Execute ()
	{
		GetFreeSpawnPoint ();
	}

	void GetFreeSpawnPoint ()
	{
		SpawningPoint spawnPoint = spawnPointManager.GetNextFreeSpawnPoint (PLAYER_TEAM_ID, _dependency.megabot);

		SpawnPointDependency spawnPointDependency = new SpawnPointDependency (spawnPoint.transform.position, spawnPoint.transform.rotation, _dependency.senderId, PROTECTION_TIME);

		SendEventToPlayer (_dependency.senderId, spawnPointDependency);
	}

	protected virtual void SendEventToPlayer (int senderId, SpawnPointDependency spawnPointDependency)
	{
		networkEventManagerServer.SendEventToPlayer (NetworkEvents.NetworkEvent.FreeSpawnPoint, senderId, spawnPointDependency);
	}
}
