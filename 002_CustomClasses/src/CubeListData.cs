/*
 * Holds the fixed stats of one cube type; they are set once through the constructor and are
 * read-only afterwards.
 */
using System.Collections.Generic;
using Svelto.DataStructures;

internal class CubeListData
{
    public double robotRating { get; private set; }
    public uint cpuRating { get; private set; }
    public float destroyAward { get; private set; }
    public int health { get; private set; }
    public int shields { get; private set; }
    public float cpuMultiplier { get; private set; }
    public WeaponCategory weaponCategory { get; private set; }
    public uint placementFacesMask { get; private set; }
    public bool alwaysUnlocked { get; private set; }
    public bool secondaryWeapon { get; private set; }
    public bool isPilotSeat { get; private set; }
    public bool isMegabot { get; private set; }
    public bool isMegaIncompatible { get; private set; }
    public uint unlockingCube { get; private set; }
    public float healRate { get; private set; }
    public float resistivity { get; private set; }
    public float barrierProtection { get; private set; }
    public bool protoniumCube { get; private set; }
    public float mass { get; private set; }

    public string description { get; private set; }
    public ReadOnlyDictionary<string, object> displayStats { get; private set; }


    /// <summary>
    /// Parameters map by position to the properties of matching meaning: rr to robotRating, cpu to
    /// cpuRating, cpuMult to cpuMultiplier, des to destroyAward, h to health, sh to shields, and so
    /// on. Passing them in the wrong order silently swaps values of the same type, such as health
    /// and shields.
    /// </summary>
    public CubeListData(
        double rr,
        uint cpu,
        float cpuMult,
        float des,
        int h,
        int sh,
        WeaponCategory cat,
        uint placements,
        bool unlocked,
        bool secondary,
        bool pilot,
        bool megabot,
        bool megaIncompatible,
        uint unlockingC,
        float healR,
        float resis,
        float barrier,
        bool proto,
        float _mass,
        Dictionary<string, object> displayStats,
        string description
        )
    {
        robotRating = rr;
        cpuRating = cpu;
        cpuMultiplier = cpuMult;
        destroyAward = des;
        health = h;
        shields = sh;
        weaponCategory = cat;
        placementFacesMask = placements;
        alwaysUnlocked = unlocked;
        secondaryWeapon = secondary;
        isPilotSeat = pilot;
        isMegabot = megabot;
        isMegaIncompatible = megaIncompatible;
        unlockingCube = unlockingC;
        healRate = healR;
        resistivity = resis;
        barrierProtection = barrier;
        protoniumCube = proto;
        mass = _mass;

        // displayStats stays null when none is given, so readers must check for null; otherwise it
        // is wrapped read-only and cannot be modified through this property.
        if (displayStats != null)
        {
            this.displayStats = new ReadOnlyDictionary<string, object>(displayStats);
        }

        // description is stored exactly as given, including null.
        this.description = description;
    }
}
