/*
 * Tracks a robot's CPU budget. The maximum is built from the player's level entry plus a clamped
 * bonus, scaled by a running multiplier; the used amount is summed from cube ratings.
 * OnFrameworkInitialized wires it to the injected sources. Level and level data may arrive in
 * either order, and InitializeData acts only once both are present. Cube add and remove events
 * from the machine map adjust usage and the multiplier step by step, then push new values to
 * subscribers of the two change events. Tier data and the current tier are only stored here, for
 * IsAboveMinCPU.
 */
using System;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;

namespace Mothership
{
	internal sealed class CPUPower : IWaitForFrameworkInitialization, ICPUPower
	{
		/// <summary>
		/// Returns the level's base value only; the bonus and multiplier appear only in the total
		/// sent to max-CPU subscribers.
		/// </summary>
		public uint MaxCPU
		{
			get
			{
				return this._maxCPU;
			}
		}

		public uint UsedCPU
		{
			get
			{
				return this._usedCPU;
			}
		}

		/// <summary>
		/// Both events start with an empty handler so they can be invoked without a null check.
		/// </summary>
		event Action<uint, float> _onMaxCpuChanged = delegate(uint a, float b)
		{
		};

		event Action<uint> _onCpuUsedChanged = delegate(uint a)
		{
		};

		[Inject(true)]
		public IPlayerLevel playerLevel { private get; set; }

		[Inject(true)]
		public IPlayerLevelData playerLevelData { private get; set; }

		[Inject(true)]
		public IMachineMap machineMap { private get; set; }

		[Inject(true)]
		public CubeRatingData cubeRating { private get; set; }

		[Inject(true)]
		public ICPUBonus cpuBonus { private get; set; }

		[Inject(true)]
		public ITierData tierData { private get; set; }

		[Inject(true)]
		public IRobotTier robotTier { private get; set; }

		public void OnFrameworkInitialized()
		{
			this.cpuBonus.OnCPUBonusChanged(new Action<uint>(this.OnCPUBonusChanged));
			this.playerLevel.OnPlayerLevelChanged(new Action<uint>(this.OnLoadPlayerLevel));
			this.playerLevelData.OnLevelDataLoaded(new Action<List<LevelUpData>>(this.OnLoadPlayerLevelData));
			this.machineMap.OnAddCubeAt += this.OnAddCubeAt;
			this.machineMap.OnRemoveCubeAt += this.OnRemoveCubeAt;
			this.tierData.RegisterOnTierDataLoaded(new Action<List<float>, List<uint>, List<uint>, List<string>>(this.OnTierDataLoaded));
			this.robotTier.RegisterOnRobotTierChanged(new Action<uint>(this.OnTierChanged));
		}

		/// <summary>
		/// Once level data has loaded, a new subscriber gets the current total at once; before that
		/// it waits for the broadcast from InitializeData.
		/// </summary>
		public void RegisterOnMaxCPUChanged(Action<uint, float> action)
		{
			this._onMaxCpuChanged = (Action<uint, float>)Delegate.Combine(this._onMaxCpuChanged, action);
			if (this._cpuDataLoaded)
			{
				uint arg = this.RecalculateTotalCpuPower();
				action(arg, this._multiplier);
			}
		}

		/// <summary>
		/// Unlike the max-CPU registration, there is no immediate replay; usage is first delivered
		/// on the next cube change or when InitializeData completes.
		/// </summary>
		public void RegisterOnUsedCPUChanged(Action<uint> action)
		{
			this._onCpuUsedChanged = (Action<uint>)Delegate.Combine(this._onCpuUsedChanged, action);
		}

		public void UnregisterOnMaxCPUChanged(Action<uint, float> action)
		{
			this._onMaxCpuChanged = (Action<uint, float>)Delegate.Remove(this._onMaxCpuChanged, action);
		}

		public void UnregisterOnUsedCPUChanged(Action<uint> action)
		{
			this._onCpuUsedChanged = (Action<uint>)Delegate.Remove(this._onCpuUsedChanged, action);
		}

		public bool IsAboveMinCPU()
		{
			// Tier numbers start at 1, so tier 1 reads the first entry of the stored tier list;
			// this needs tier data to have arrived.
			uint num = this._minCPU[(int)(this._currentTier - 1U)];
			return this._usedCPU >= num;
		}

		private void OnLoadPlayerLevel(uint playerLevel)
		{
			this._playerLevel = playerLevel;
			this.InitializeData();
		}

		private void OnLoadPlayerLevelData(List<LevelUpData> playerLevelData)
		{
			this._playerLevelData = playerLevelData;
			this.InitializeData();
		}

		private void OnTierDataLoaded(List<float> tierDataRating, List<uint> tierDataCPU, List<uint> tierDataMinCPU, List<string> tierDataPretty)
		{
			this._minCPU = tierDataMinCPU;
		}

		private void OnTierChanged(uint tier)
		{
			this._currentTier = tier;
		}

		private void OnAddCubeAt(Byte3 gridLoc, MachineCell cell)
		{
			if (cell == null)
			{
				return;
			}
			CubeTypeID cubeType = cell.info.persistentCubeData.cubeType;
			this._usedCPU += this.cubeRating.GetCubeCPURating(cubeType);
			this._onCpuUsedChanged(this._usedCPU);
			float cubeCPUMultiplier = this.cubeRating.GetCubeCPUMultiplier(cubeType);
			// A factor of 1 changes nothing, and 0 is skipped so the matching division on removal
			// stays defined; e.g. adding two cubes with factor 1.1 makes the multiplier 1.21, and
			// removing one divides it back to 1.1.
			if (cubeCPUMultiplier != 1f && cubeCPUMultiplier != 0f)
			{
				this._multiplier *= cubeCPUMultiplier;
				uint arg = this.RecalculateTotalCpuPower();
				this._onMaxCpuChanged(arg, this._multiplier);
			}
		}

		private void OnRemoveCubeAt(Byte3 gridLoc, MachineCell cell)
		{
			if (cell == null)
			{
				return;
			}
			CubeTypeID cubeType = cell.info.persistentCubeData.cubeType;
			this._usedCPU -= this.cubeRating.GetCubeCPURating(cubeType);
			this._onCpuUsedChanged(this._usedCPU);
			float cubeCPUMultiplier = this.cubeRating.GetCubeCPUMultiplier(cubeType);
			if (cubeCPUMultiplier != 1f && cubeCPUMultiplier != 0f)
			{
				this._multiplier /= cubeCPUMultiplier;
				uint arg = this.RecalculateTotalCpuPower();
				this._onMaxCpuChanged(arg, this._multiplier);
			}
		}

		private uint RecalculateTotalCpuPower()
		{
			// The result is truncated toward zero; e.g. base 1500 and bonus 500 with multiplier
			// 1.1 give 2200.
			return (uint)((this._maxCPU + this._cpuBonus) * this._multiplier);
		}

		private void OnCPUBonusChanged(uint bonus)
		{
			this._cpuBonus = bonus;
			this.ClampBonus();
			uint arg = this.RecalculateTotalCpuPower();
			this._onMaxCpuChanged(arg, this._multiplier);
		}

		/// <summary>
		/// Caps the bonus so base plus bonus does not exceed the last level entry's CPU; e.g. a
		/// last entry of 2000 and a base of 1500 cut a bonus of 800 to 500. Before the data loads
		/// the raw bonus is kept, and InitializeData clamps it later.
		/// </summary>
		private void ClampBonus()
		{
			if (this._cpuDataLoaded)
			{
				uint cpuPower = this._playerLevelData[this._playerLevelData.Count - 1].cpuPower;
				uint val = cpuPower - this._maxCPU;
				this._cpuBonus = Math.Min(val, this._cpuBonus);
			}
		}

		private void InitializeData()
		{
			// uint.MaxValue marks a player level not yet received.
			if (this._playerLevel != uint.MaxValue && this._playerLevelData != null)
			{
				this._cpuDataLoaded = true;
				// The level is used directly as the list index, so level 0 reads the first entry.
				this._maxCPU = this._playerLevelData[(int)this._playerLevel].cpuPower;
				this.ClampBonus();
				uint arg = this.RecalculateTotalCpuPower();
				this._onMaxCpuChanged(arg, this._multiplier);
				this._onCpuUsedChanged(this._usedCPU);
			}
		}

		/// <summary>
		/// Sentinel until the player level arrives.
		/// </summary>
		private uint _playerLevel = uint.MaxValue;

		/// <summary>
		/// Placeholder base until level data loads.
		/// </summary>
		private uint _maxCPU = 2147483647U;

		private uint _usedCPU;

		private uint _cpuBonus;

		private float _multiplier = 1f;

		private uint _currentTier = 1U;

		private List<uint> _minCPU;

		private List<LevelUpData> _playerLevelData;

		private bool _cpuDataLoaded;
	}
}
