/*
 * Caches the particle systems under its object and recolours all of them on Paint by team, using
 * the injected teams container to tell the local team from the others.
 */
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses
{
	internal class ProtonivityHitEffectBehaviour : MonoBehaviour
	{
		[Inject(true)]
		private PlayerTeamsContainer teamsContainer {
			get;
			set;
		}

		internal Transform T;
		private ParticleSystem[] _particles;

		void Awake()
		{
			T = transform;
			// Inactive children are included, so systems that are switched on later still get the
			// colour.
			_particles = GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Paint(int team)
		{
			// Team value 250 skips the teams container and gets the fixed colour (0.8, 0.4, 0).
			if (team == 250)
			{
				SetColour(new Color(0.8f, 0.4f, 0.0f));
			}
			else
			{
				bool isMyTeam = teamsContainer.IsMyTeam(team);
				if (isMyTeam)
				{
					SetColour(TeamColourUtility.particleColours[0]);
				}
				else
				{
					SetColour(TeamColourUtility.particleColours[1]);
				}
			}
		}

		private void SetColour(Color color)
		{
			foreach (var particle in _particles)
			{
				particle.startColor = color;
			}
		}
	}
}
