/*
 * Copies a GameStatsDependency's per-index arrays and two multipliers into the injected
 * GameStatsContainer, then has the container dispatch the update. Inject must run before Execute.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
	internal sealed class UpdateGameStatsCommand : ICommand, IInjectableCommand
	{
		[Inject(true)]
		public GameStatsContainer gameStatsContainer { private get; set; }

		public ICommand Inject<T>(T dependency)
		{
			// The as cast gives null for any other type, and Execute then throws on its first
			// read.
			this._dependency = ((object)dependency) as GameStatsDependency;
			return this;
		}

		public void Execute()
		{
			int num = this._dependency.protonivity.Length;
			// The arrays are reallocated only when the length changes, so repeated updates reuse them.
			if (this.gameStatsContainer.protonivity.Length != num)
			{
				this.gameStatsContainer.protonivity = new float[num];
				this.gameStatsContainer.respawnReduction = new int[num];
			}
			// respawnReduction must have at least as many entries as protonivity, because both
			// arrays are read at the same index.
			for (int i = 0; i < num; i++)
			{
				this.gameStatsContainer.protonivity[i] = this._dependency.protonivity[i];
				this.gameStatsContainer.respawnReduction[i] = this._dependency.respawnReduction[i];
			}
			this.gameStatsContainer.fusionShieldHealMult = this._dependency.fusionShieldHealMult;
			this.gameStatsContainer.baseDamageMult = this._dependency.baseDamageMult;
			this.gameStatsContainer.DispatchUpdate();
		}

		internal GameStatsDependency _dependency;
	}
}
