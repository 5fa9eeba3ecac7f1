using System.Linq;

/// <summary>
/// Inclusive escalator level range; index 0 is the minimum and index 1 the maximum.
/// </summary>
internal struct EscalatorBoundsData
{
    public float minimum;
    public float maximum;

    public float this[int idx]
    {
        get
        {
            switch (idx)
            {
                case 0: return this.minimum;
                case 1: return this.maximum;
            }
            // Any index other than 0 or 1 throws.
            throw new System.IndexOutOfRangeException(string.Format("Index {0} is not a valid EscalatorBoundsData index!", idx));
        }
        set
        {
            switch (idx)
            {
                case 0: this.minimum = value; return;
                case 1: this.maximum = value; return;
            }
            throw new System.IndexOutOfRangeException(string.Format("Index {0} is not a valid EscalatorBoundsData index!", idx));
        }
    }

    public EscalatorBoundsData(float min, float max)
    {
        this.minimum = min;
        this.maximum = max;
    }

    public bool IsValid(float escalatorLevel)
    {
        // Both bounds are inclusive, so a level equal to either one is valid.
        return (this.minimum <= escalatorLevel && this.maximum >= escalatorLevel);
    }

    public int Length()
    {
        return 2;
    }
}

/// <summary>
/// Single-player tier settings and the pools of computer-controlled robots to pick from.
/// </summary>
internal sealed class SingleplayerData
{
    internal class AIMachine
    {
        internal readonly string robotName;
        internal readonly RobotClass robotClass;
        internal readonly WeaponCategory weaponCategory;
        internal readonly MachineModel model;
        internal readonly Simulation.AIShootingInfo shootingInfo;
        internal readonly int cubeReplacerId;
        internal EscalatorBoundsData escalatorData { get; private set; }

        public AIMachine(string robotName, RobotClass robotClass, WeaponCategory weaponClass, MachineModel model, Simulation.AIShootingInfo shootingInfo, int cubeReplacerId, EscalatorBoundsData escalatorData)
        {
            this.robotName = robotName;
            this.robotClass = robotClass;
            this.weaponCategory = weaponClass;
            this.model = model;
            this.shootingInfo = shootingInfo;
            this.cubeReplacerId = cubeReplacerId;

            this.escalatorData = escalatorData;
        }
    }

    internal const int ESCALATOR_DATA_LENGTH = 6;
    
    internal readonly int tier;
    internal readonly uint maxActiveAiCount;
    internal readonly float[] escalatorData;
    internal readonly float additionalDamageBonusAgainstMega;
    internal readonly AIMachine[] aiMachines;
    internal readonly AIMachine[] aiBossMachines;
    internal readonly int bossKillsIntervalMin;
    internal readonly int bossKillsIntervalMax;

    /// <summary>
    /// Tier 1 with no machines; picks from it always return null.
    /// </summary>
    internal static readonly SingleplayerData EmptyData = new SingleplayerData(1, 0, new float[ESCALATOR_DATA_LENGTH], 0, 0, 0, new AIMachine[0], new AIMachine[0]);
    /// <summary>
    /// Shared static scratch list, cleared at the start of every pick.
    /// </summary>
    private static readonly Svelto.DataStructures.FasterList<AIMachine> _rollList = new Svelto.DataStructures.FasterList<AIMachine>();

    /// <summary>
    /// Picks a random machine valid for the current escalator level. Non-boss picks also try to
    /// avoid weapon categories that are already common on the team.
    /// </summary>
    internal AIMachine GetRandomMachine(float currentEscalatorLevel, bool isBoss, System.Collections.Generic.Dictionary<WeaponCategory, int> teamWeaponCategoryCounts, int playerTeamCounts)
    {
        _rollList.Clear();

        AIMachine[] fromMachines = this.aiMachines;

        System.Collections.Generic.List<AIMachine> viableMachines;
        if (isBoss)
        {
          fromMachines = this.aiBossMachines;
          // Boss picks filter on level only and never read the weapon counts, so IsAnyBossValid
          // can pass null.
          viableMachines = fromMachines.Where(x => x.escalatorData.IsValid(currentEscalatorLevel)).ToList();
        }
        else
        {
            //try to select a machine of a weaponcategory you haven't played too much
            viableMachines = fromMachines.Where(aiMachine =>
            {
                int teamWeaponCategoryTypeCount;
                if (teamWeaponCategoryCounts.TryGetValue(aiMachine.weaponCategory, out teamWeaponCategoryTypeCount))
                {
                    // Share of the team using this category. For example, 2 of 6 gives 0.333,
                    // which is not below 0.33, so the machine is kept only on the 11% roll.
                    var percent = ((float)teamWeaponCategoryTypeCount / playerTeamCounts);
                    
                    var result = (percent < 0.33f || UnityEngine.Random.value < 0.11f/*It's rare*/) 
                        && aiMachine.escalatorData.IsValid(currentEscalatorLevel);

                    return result;
                }
                return aiMachine.escalatorData.IsValid(currentEscalatorLevel);
            })
                .ToList();

            // If the weapon filter rejects everything, fall back to the level-only filter.
            if(viableMachines.Count == 0)
            {
                viableMachines = fromMachines.Where(x => x.escalatorData.IsValid(currentEscalatorLevel)).ToList();
            }
        }
          
        _rollList.AddRange(viableMachines);

        int machineCount = _rollList.Count;
        if (machineCount == 0)
        {
            return null;
        }

        // Range's upper bound is exclusive. The draw covers 0 to 64n-1, and modulo n gives each
        // index exactly 64 outcomes; with n = 3 the draw covers 0 to 191.
        return _rollList[UnityEngine.Random.Range (0, machineCount * 64) % machineCount];
    }

    /// <summary>
    /// Rolls a real boss pick, so it is true exactly when at least one boss matches the level.
    /// </summary>
    internal bool IsAnyBossValid(float currentEscalatorLevel)
    {
        return this.GetRandomMachine(currentEscalatorLevel, true, null, 0) != null;
    }

    internal int GetKillCountForNextBoss()
    {
        // Unity's integer Range excludes the maximum, so the result runs from min to max-1, and
        // equals min when both are the same.
        return UnityEngine.Random.Range(this.bossKillsIntervalMin, this.bossKillsIntervalMax);
    }

    public SingleplayerData(int tier, uint maxActiveAis, float[] escalatorDataArray, float againstMegabotDamageMult, uint bossKillsIntervalMin, uint bossKillsIntervalMax, AIMachine[] aiMachines, AIMachine[] aiBossMachines)
    {
        this.tier = tier;
        this.maxActiveAiCount = maxActiveAis;
        this.escalatorData = escalatorDataArray;
        this.additionalDamageBonusAgainstMega = againstMegabotDamageMult;
        this.aiMachines = aiMachines;
        this.aiBossMachines = aiBossMachines;
        // The unsigned bounds are stored as int.
        this.bossKillsIntervalMin = (int)bossKillsIntervalMin;
        this.bossKillsIntervalMax = (int)bossKillsIntervalMax;
    }
}
