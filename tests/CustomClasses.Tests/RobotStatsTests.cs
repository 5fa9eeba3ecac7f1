using System;
using System.Collections.Generic;
using Mothership;
using Svelto.ServiceLayer;
using UnityEngine;
using Xunit;

// The garage shows the robot's CPU and tier (and what limits it); matchmaking picks lobbies by the tier.
public class RobotStatsTests
{
	class TierData : ITierData
	{
		public void RegisterOnTierDataLoaded(Action<List<float>, List<uint>, List<uint>, List<string>> action) =>
			action(new List<float> { 100, 200, 300 }, new List<uint> { 10, 20, 30 }, new List<uint> { 0, 0, 0 }, new List<string> { "I", "II", "III" });
		public void RegisterOnFusionShieldTierDataLoaded(Action<List<uint>> action) { }
	}

	class Ranking : IRobotRanking
	{
		public Action<float, uint> changed;
		public void AddCurrentRankingChangedListener(Action<float, uint> action) => changed += action;
		public void RemoveCurrentRankingChangedListener(Action<float, uint> action) => changed -= action;
		public void GetRobotRankingWithCube(CubeTypeID cubeId, out float newRanking, out uint newCPU) { newRanking = 0; newCPU = 0; }
		public void CalculateRobotRanking() { }
	}

	[Fact]
	public void TheTierIsTheFirstWhoseRatingAndCpuBothCoverTheRobot()
	{
		var ranking = new Ranking();
		var tier = new RobotTier { tierData = new TierData(), robotRanking = ranking };
		tier.OnDependenciesInjected();
		var tiers = new List<uint>();
		var ratingLimited = new List<bool>();
		tier.RegisterOnRobotTierChanged(tiers.Add);
		tier.RegisterOnRobotTierLimiterChanged(ratingLimited.Add);

		ranking.changed(150, 5);
		ranking.changed(160, 6);
		ranking.changed(50, 25);
		ranking.changed(1000, 1);

		Assert.Equal(new uint[] { 2, 3 }, tiers);
		Assert.Equal(new[] { true, false, true }, ratingLimited);
		Assert.Equal("III", RobotTier.GetRobotTierString(tier.currentTier));
	}

	class Level : IPlayerLevel
	{
		public void UpdatePlayerLevel(uint newLevel) { }
		public bool SetPlayerLevelAfterLoad(uint newLevel) => true;
		public void OnPlayerLevelChanged(Action<uint> action) => action(1);
		public void UnregisterOnPlayerLevelChanged(Action<uint> action) { }
		public void OnPlayerLevelChangedAfterLoading(Action<uint> action) { }
		public void UnregisterOnPlayerLevelChangedAfterLoading(Action<uint> action) { }
	}

	class LevelData : IPlayerLevelData
	{
		public void OnLevelDataLoaded(Action<List<LevelUpData>> action) => action(new List<LevelUpData> { new LevelUpData(0, 1000), new LevelUpData(0, 1500), new LevelUpData(0, 2000) });
	}

	class Bonus : ICPUBonus
	{
		public Action<uint> changed;
		public void SetCPUBonus(uint newCpuBonus) { }
		public void OnCPUBonusChanged(Action<uint> action) => changed += action;
		public void Refresh() { }
	}

	class Map : IMachineMap
	{
		public event Action<Byte3, MachineCell> OnAddCubeAt;
		public event Action<Byte3, MachineCell> OnRemoveCubeAt;
		public void Add(MachineCell cell) => OnAddCubeAt(cell.pos, cell);
		public void Remove(MachineCell cell) => OnRemoveCubeAt(cell.pos, cell);
		public MachineCell GetCellAt(Byte3 gridPos) => null;
		public GameObject GetCubeAt(Byte3 gridPos) => null;
		public ICollection<InstantiatedCube> GetAllInstantiatedCubes() => null;
		public HashSet<InstantiatedCube> GetRemainingCubes() => null;
		public List<MachineCell> GetMainCells() => null;
		public void RemoveCube(InstantiatedCube cube) { }
		public void RemoveCellFromMachineMap(Byte3 gridPos) { }
		public Byte3 GridSize() => new Byte3(0, 0, 0);
		public void SetGridSize(byte x, byte y, byte z) { }
	}

	class CubeList : ILoadCubeListRequest, IServiceRequestFactory
	{
		IServiceAnswer<Dictionary<CubeTypeID, CubeListData>> _answer;
		static CubeListData Cube(uint cpu, float multiplier) => new CubeListData(1, cpu, multiplier, 0, 1, 0, WeaponCategory.NotAWeapon, 0, true, false, false, false, false, 0, 0, 0, 0, false, 1, new Dictionary<string, object>(), "");
		public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<CubeTypeID, CubeListData>> answer) { _answer = answer; return this; }
		public void Execute() => _answer.succeed(new Dictionary<CubeTypeID, CubeListData> { { new CubeTypeID(1), Cube(10, 1f) }, { new CubeTypeID(2), Cube(5, 1.5f) } });
		public T Create<T>() => (T)(object)this;
		public T Create<T, D>(D dependency) => throw new NotSupportedException();
	}

	static MachineCell Cell(uint type, byte x) => new MachineCell(null, new InstantiatedCube(new PersistentCubeData { cubeType = new CubeTypeID(type) }, new Byte3(x, 0, 0), 0), new Byte3(x, 0, 0), false);

	[Fact]
	public void MaxCpuIsTheLevelsPlusTheCappedBonusTimesTheCubeMultipliers()
	{
		var bonus = new Bonus();
		var map = new Map();
		var ratings = new CubeRatingData { serviceFactory = new CubeList() };
		ratings.OnFrameworkInitialized();
		var tier = new RobotTier { tierData = new TierData(), robotRanking = new Ranking() };
		var cpu = new CPUPower { playerLevel = new Level(), playerLevelData = new LevelData(), machineMap = map, cubeRating = ratings, cpuBonus = bonus, tierData = new TierData(), robotTier = tier };
		cpu.OnFrameworkInitialized();
		var max = new List<uint>();
		var used = new List<uint>();
		cpu.RegisterOnMaxCPUChanged((maxCpu, multiplier) => max.Add(maxCpu));
		cpu.RegisterOnUsedCPUChanged(used.Add);

		bonus.changed(800);
		MachineCell booster = Cell(2, 1);
		map.Add(Cell(1, 0));
		map.Add(booster);
		map.Remove(booster);

		Assert.Equal(new uint[] { 1500, 2000, 3000, 2000 }, max);
		Assert.Equal(new uint[] { 10, 15, 10 }, used);
	}
}
