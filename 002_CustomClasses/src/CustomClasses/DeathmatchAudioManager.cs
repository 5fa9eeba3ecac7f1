/*
 * After injection, listens for team score changes and posts an ally or enemy score event with a
 * random value. The value falls in 0.95 to 1.025 for the local team and in 0.65 to 0.725 for any
 * other team.
 */
using Fabric;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses
{
	class DeathmatchAudioManager : IInitialize
	{
		[Inject(true)]
		IScoreController scoreController { get; set; }
		[Inject(true)]
		PlayerTeamsContainer teamsContainer { get; set; }

		public void OnDependenciesInjected()
		{
			scoreController.AddListener(OnScoresChanged);
		}

		void OnScoresChanged(int teamId, uint teamScore)
		{
			if (teamsContainer.IsMyTeam(teamId))
				Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.TDM_ScoreReceivedAlly, Random.Range(0.95f, 1.025f));
			else
				Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.TDM_ScoreReceivedEnemy, Random.Range(0.95f, 1.025f) - 0.30f);
		}
	}
}
