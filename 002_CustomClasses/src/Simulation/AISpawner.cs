/*
 * Spawns AI machines for singleplayer matches along two paths chosen each frame in Update. The
 * data-driven path runs once OnUpgradedDataLoaded has stored practice data and the config flag is
 * on, while the level path draws bots from AISpawnLeveled using per-slot countdown timers.
 * OnDependenciesInjected either marks the spawner ready at once or waits for the bonus manager's
 * data callback, which hooks kill counting and fills the cube replacement profiles. Both paths end
 * in SpawnAIMachine, which builds the cube model, may swap cube types through a profile, and
 * assembles physics, weapons, movement managers and the AI agent before registering the machine by
 * command. The _isReady and _isWorldSwitching flags gate all of this, and the DBC_CHECK_ALL symbol
 * is defined first because C# only accepts #define before any other code.
 */
#define DBC_CHECK_ALL

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Svelto.DataStructures;
using UnityEngine;
using CustomClasses;
using CustomClasses.PracticeMode;
using CustomClasses.ReplaySystem;
using CustomClasses.Utils;
using DesignByContract;
using Framework;
using Framework.Tick;
using Svelto.IoC;
using Svelto.Command;
using System.Linq;

namespace Simulation
{
#pragma warning disable 618
    /// <summary>
    /// Unity component that the Svelto container also initializes, so injected properties are set
    /// before OnDependenciesInjected runs, while Awake, Start and Update follow the Unity
    /// lifecycle.
    /// </summary>
    public sealed class AISpawner : MonoBehaviour, Svelto.IoC.IInitialize
#pragma warning restore 618
    {
        /// <summary>
        /// Index into AISpawnLeveled for the level path; it only grows, one step per qualifying
        /// OnEarnRoboPoints call, and never goes past the last entry.
        /// </summary>
        private int _roboSpawnLevel;
        /// <summary>
        /// Robo points gathered since the last level climb; OnEarnRoboPoints resets it to zero on
        /// each climb, so surplus points do not carry over.
        /// </summary>
        private int _numRPsSpawnedThisSpawnLevel;
        /// <summary>
        /// One countdown per spawn slot; a slot fires when its timer crosses from positive to zero
        /// or below, then stays idle until FreeSpawnSlot rearms it.
        /// </summary>
        private float[] _timeToSpawn;
        /// <summary>
        /// Bots still waiting to spawn on the current level; Update refills it from the level's
        /// list whenever it becomes empty.
        /// </summary>
        private List<AIBot> _botsToSpawn = new List<AIBot>();
        /// <summary>
        /// Shared by every MachineGraphBuilder this spawner creates, so cube prefabs looked up for
        /// one spawn are reused by later spawns.
        /// </summary>
        private Dictionary<CubeTypeID, GameObject> _cachedCubeTypeGameObject = new Dictionary<CubeTypeID, GameObject>();
        /// <summary>
        /// Team given to every AI in the level path and in the data-driven path when team mode is
        /// off.
        /// </summary>
        private const int DEFAULT_AI_TEAM = 1;

        /// <summary>
        /// These dependencies come from the Svelto container; the getters are private, so only this
        /// class reads them.
        /// </summary>
        [Svelto.IoC.Inject(true)] internal WorldSwitching worldSwitching { private get; set; }
        [Svelto.IoC.Inject(true)] internal HealthTracker healthTracker { private get; set; }

        [Svelto.IoC.Inject(true)] internal ICubeCatalog cubeCatalog { private get; set; }

        [Svelto.IoC.Inject(true)] internal ISimulationCubeFactory cubeFactory { private get; set; }

        [Svelto.IoC.Inject(true)] internal AIManager aiManager { private get; set; }

        [Svelto.IoC.Inject(true)] internal ICommandFactory commandFactory { private get; set; }

        [Svelto.IoC.Inject(true)] internal SinglePlayerRoboPointTracker rpAward { private get; set; }

        [Svelto.IoC.Inject(true)] internal PlayerNamesContainer playerNamesContainer { private get; set; }

        [Svelto.IoC.Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Svelto.IoC.Inject(true)] internal LivePlayersContainer livePlayersContainer { private get; set; }

        [Svelto.IoC.Inject(true)] internal IMonoBehaviourFactory monoBehaviourFactory { private get; set; }

        [Svelto.IoC.Inject(true)] internal CubeRatingData cubeRating { private get; set; }

        [Svelto.IoC.Inject(true)] internal ITicker ticker { private get; set; }

        [Svelto.IoC.Inject(true)] internal WeaponFireManagerFactory weaponFireManagerFactory { private get; set; }

        [Svelto.IoC.Inject(true)] internal PlayerModifierContainer modifierContainer { private get; set; }

        [Svelto.IoC.Inject(true)] internal DestructionReporter destructionReporter { private get; set; }

        [Svelto.IoC.Inject(true)] internal AIBonusManager aiBonusManager { private get; set; }

        [Svelto.IoC.Inject(true)] internal OverclockerEffectsManager overclockerEffectsEngine { private get; set; }

        [Svelto.IoC.Inject(true)] internal CameraHelper cameraHelper { private get; set; }

        [Svelto.IoC.Inject(true)] internal ISpotManager spotManager { private get; set; }

        [Svelto.IoC.Inject(true)] internal CeilingHeightManager ceilingHeightManager { private get; set; }

        /// <summary>
        /// Profiles grouped by an integer id that bots refer to through cubeReplacerId; the level
        /// path always reads id 1, and the data-driven path uses 1, 2, 10 and 101.
        /// </summary>
        internal Dictionary<int, FasterList<CubeReplacementProfile>> replacementProfiles = new Dictionary<int, FasterList<CubeReplacementProfile>>();

        /// <summary>
        /// Creates the list for an id on first use and appends; nothing is deduplicated, so adding
        /// the same profile twice under one id doubles its chance of being picked.
        /// </summary>
        public void AddReplacementProfile(CubeReplacementProfile prof, int id = 1)
        {
            if (!replacementProfiles.TryGetValue(id, out FasterList<CubeReplacementProfile> lst))
            {
                lst = new FasterList<CubeReplacementProfile>();
                replacementProfiles[id] = lst;
            }
            lst.Add(prof);
        }

        /// <summary>
        /// Read only in Awake to size _timeToSpawn, so changing it later alters the level path's
        /// active-machine cap but not the number of slots.
        /// </summary>
        public int NumberAIMachinesActive = 2;
        /// <summary>
        /// Spawn levels walked in order by _roboSpawnLevel; the level path indexes this list
        /// directly, so it must hold at least one entry.
        /// </summary>
        public List<AISpawnLevel> AISpawnLeveled = new List<AISpawnLevel>();
        /// <summary>
        /// Delay in seconds that FreeSpawnSlot puts back into an idle slot before it can spawn
        /// again.
        /// </summary>
        public float SpawnInterval = 1f;
        /// <summary>
        /// TotalLifeTime, RespawnAfterStuckTime and StuckThreshold are passed unchanged to
        /// aiManager.AddAgent for each spawned machine.
        /// </summary>
        public float TotalLifeTime = 60.0f;
        public float RespawnAfterStuckTime = 10.0f;
        public float StuckThreshold = 0.4f;
        public KinematicAIInfo kinematicAIInfo; // for kinematic AI
        public ToggleKinematicInfo toggleKinematicInfo; // for kinematic AI

        // For new SP mode
        private bool IsUpgraded => upgradedPracticeData != null && Config.Current.PracticeMode.UseNewSingleplayerMode;
        /// <summary>
        /// Counts spawns per robot name so each new machine gets a running number, for example the
        /// third of a kind is named "Name 3".
        /// </summary>
        private Dictionary<string, int> _countAisSpawned = new Dictionary<string, int>();
        /// <summary>
        /// Stays null until OnUpgradedDataLoaded runs, which keeps IsUpgraded false and the
        /// data-driven path off until then.
        /// </summary>
        private SingleplayerData upgradedPracticeData = null;
        /// <summary>
        /// Kills still needed before a boss may appear; the large starting value holds bosses back
        /// until loaded data replaces it.
        /// </summary>
        private int _upgradedKillsLeftForBoss = 999;
        /// <summary>
        /// Seconds until the next data-driven spawn attempt; Update lowers it every frame and
        /// spawning needs it below zero.
        /// </summary>
        private float _newSpawnerUpdateTimer = 1f;

        /// <summary>
        /// Rearms only the first idle slot (timer at or below zero) with SpawnInterval; if every
        /// slot is still counting down, the call does nothing.
        /// </summary>
        public void FreeSpawnSlot()
        {
            for (int i = 0; i < _timeToSpawn.Length; ++i)
            {
                if (_timeToSpawn[i] <= 0f)
                {
                    _timeToSpawn[i] = SpawnInterval;
                    break;
                }
            }
        }
        
        /// <summary>
        /// Sizes the slots from NumberAIMachinesActive at creation time.
        /// </summary>
        void Awake()
        {
            // Each slot starts just above zero because Update only counts down positive timers; a
            // start of exactly zero would leave the slot idle, while 0.001 lets it fire within the
            // first few frames.
            _timeToSpawn = new float[NumberAIMachinesActive];
            for (int i = 0; i < _timeToSpawn.Length; ++i)
                _timeToSpawn[i] = 0.001f;
        }

        /// <summary>
        /// Fills replacementProfiles only when IsUpgraded holds, which is why OnUpgradedDataLoaded
        /// stores the data before calling it. Each profile takes four base cube IDs, which
        /// SpawnAIMachine reads as Cube, Prism, Tetra and Inner, plus chained AddAdditional pairs
        /// mapping one cube ID to another.
        /// </summary>
        private void InitializeReplacementProfiles()
        {
            if (IsUpgraded)
            {
                // T10 Profile
                CubeReplacementProfile profile_T10 = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176).
                    AddAdditional(2088248713, 201410);

                // One profile instance is registered under both id 1 and id 10, so bots with
                // either replacer id can draw it.
                AddReplacementProfile(profile_T10, 1);
                AddReplacementProfile(profile_T10, 10);

                // T2 Profile
                CubeReplacementProfile profile_T2 = new CubeReplacementProfile(81509462, 1309620559, 1857534838, 2292045362)
                    .AddAdditional(447126572, 447124524)
                    .AddAdditional(2589418111, 2089416063)
                    .AddAdditional(1837286858, 1837280714);

                AddReplacementProfile(profile_T2, 1);
                AddReplacementProfile(profile_T2, 10);

                // T1 Profile
                
                CubeReplacementProfile profile_T1 = new CubeReplacementProfile(603737987, 603737988, 603737989, 603737990)
                    .AddAdditional(447126572, 603737991)
                    .AddAdditional(2589418111, 603737992)
                    .AddAdditional(1837286858, 603737993)
                    .AddAdditional(603737987, 227205318)
                    .AddAdditional(603737988, 227917916)
                    .AddAdditional(603737989, 1931676396)
                    .AddAdditional(603737990, 3559488176)
                    .AddAdditional(603737991, 447126572)
                    .AddAdditional(603737992, 2589418111)
                    .AddAdditional(603737993, 1837286858)
                    .AddAdditional(3461973291, 1824768908)
                    .AddAdditional(2006058694, 1824768909)
                    .AddAdditional(1575105860, 1824768910)
                    .AddAdditional(592303238, 1824768911)
                    .AddAdditional(3328512085, 1824768912)
                    .AddAdditional(11838567, 1824768913)
                    .AddAdditional(2786019734, 1824768914);

                AddReplacementProfile(profile_T1, 1);

                // T11 Profile

                CubeReplacementProfile profile_T11 = new CubeReplacementProfile(2126078053, 2126078054, 2126078055, 2126078056)
                    .AddAdditional(447126572, 2126078057) 
                    .AddAdditional(2589418111, 2126078058)
                    .AddAdditional(1837286858, 2126078059)
                    .AddAdditional(603737987, 903181219)
                    .AddAdditional(603737988, 903181220)
                    .AddAdditional(603737989, 903181221)
                    .AddAdditional(603737990, 903181222)
                    .AddAdditional(603737991, 903181223)
                    .AddAdditional(603737992, 903181224)
                    .AddAdditional(603737993, 903181225)
                    .AddAdditional(2088248713, 201410);

                AddReplacementProfile(profile_T11, 1);

                // T12 Profile

                CubeReplacementProfile profile_T12 = new CubeReplacementProfile(2073756071, 2073756072, 2073756073, 2073756074)
                    .AddAdditional(447126572, 2073756075)
                    .AddAdditional(2589418111, 2073756076)
                    .AddAdditional(1837286858, 2073756078)
                    .AddAdditional(3461973291, 1503181713)
                    .AddAdditional(2006058694, 1503181714)
                    .AddAdditional(1575105860, 1503181715)
                    .AddAdditional(592303238, 1503181716)
                    .AddAdditional(3328512085, 1503181717)
                    .AddAdditional(11838567, 1503181718)
                    .AddAdditional(2786019734, 1503181719);

                // T2 Profile
                CubeReplacementProfile profile_T2Mine = new CubeReplacementProfile(0, 0, 0, 0)
                    .AddAdditional(3461973291, 107293565)
                    .AddAdditional(2006058694, 107293566)
                    .AddAdditional(1575105860, 107293567)
                    .AddAdditional(592303238, 107293568)
                    .AddAdditional(3328512085, 107293569)
                    .AddAdditional(11838567, 107293570)
                    .AddAdditional(2786019734, 107293571);

                // The zero base IDs of this profile are skipped by the non-zero checks in the
                // custom-model branch of SpawnAIMachine, so there only its additional mappings
                // take effect.
                AddReplacementProfile(profile_T2Mine, 1);

                
                // T3 Rocket/Mine Profile
                CubeReplacementProfile profile_T3 = new CubeReplacementProfile(903181219, 903181220, 903181221, 903181222) 
                    .AddAdditional(447126572, 903181223)
                    .AddAdditional(2589418111, 903181224)
                    .AddAdditional(1837286858, 903181225)
                    ;

                AddReplacementProfile(profile_T3, 1);
                AddReplacementProfile(profile_T3, 10);

                // T3 Skyfall
                CubeReplacementProfile profile_T3Skyfall = new CubeReplacementProfile(501172250, 2752826359, 2388981877, 4039842231) 
                    .AddAdditional(447126572, 1018457748)
                    .AddAdditional(2589418111, 4200979110)
                    .AddAdditional(1837286858, 1558067031)
                    .AddAdditional(603737987, 3461973291)
                    .AddAdditional(603737988, 2006058694)
                    .AddAdditional(603737989, 1575105860)
                    .AddAdditional(603737990, 592303238)
                    .AddAdditional(603737991, 3328512085)
                    .AddAdditional(603737992, 11838567)
                    .AddAdditional(603737993, 2786019734)
                    .AddAdditional(2088248713, 3632954889)
                    .AddAdditional(3209000021, 1199458351);

                
                AddReplacementProfile(profile_T3Skyfall, 1);
                AddReplacementProfile(profile_T3Skyfall, 10);
                
                // T3 Abandon
                CubeReplacementProfile profile_T3Abandon = new CubeReplacementProfile(1727367589, 2662788350, 3188616903, 1478755203);
                
                AddReplacementProfile(profile_T3Abandon, 1);

                // T1 Lazor 
                CubeReplacementProfile profile_T3Lazor = new CubeReplacementProfile(3504767074, 46150324, 578334861, 3293765065)
                    .AddAdditional(3461973291, 1824768908)
                    .AddAdditional(2006058694, 1824768909)
                    .AddAdditional(1575105860, 1824768910)
                    .AddAdditional(592303238, 1824768911)
                    .AddAdditional(3328512085, 1824768912)
                    .AddAdditional(11838567, 1824768913)
                    .AddAdditional(2786019734, 1824768914);

                AddReplacementProfile(profile_T3Lazor, 1);

                // OWNED v2 For all machines
                CubeReplacementProfile ownedNormal = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                    .AddAdditional(3461973291, 2688683104)                         
                    .AddAdditional(2006058694, 1097117136)                         
                    .AddAdditional(1575105860, 2704843487)                         
                    .AddAdditional(592303238, 865911707)                           
                    .AddAdditional(447126572, 1097117137)                          
                    .AddAdditional(2589418111, 2704843488)                         
                    .AddAdditional(1837286858, 865911708)
                    .AddAdditional(3632954889, 2088248713)
                    .AddAdditional(1199458351, 3209000021)
                    ;

                // Id 2 gathers several variants that share the same four base IDs and differ in
                // their additional mappings; each is picked with equal chance for bots using
                // replacer id 2.
                AddReplacementProfile(ownedNormal, 2);

                // OWNED v2 Skyfall
                CubeReplacementProfile ownedWithSkyfall = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                    .AddAdditional(3461973291, 2688683104)                         
                    .AddAdditional(2006058694, 1097117136)
                    .AddAdditional(1575105860, 2704843487)
                    .AddAdditional(592303238, 865911707)
                    .AddAdditional(3328512085, 1097117137)
                    .AddAdditional(11838567, 2704843488)
                    .AddAdditional(2786019734, 865911708)
                    .AddAdditional(501172250, 2553833528)
                    .AddAdditional(2752826359, 2067295656)
                    .AddAdditional(2388981877, 904092407)
                    .AddAdditional(4039842231, 3217177779)
                    .AddAdditional(1018457748, 2067295657)
                    .AddAdditional(4200979110, 904092408)
                    .AddAdditional(1558067031, 3217177780)
                    .AddAdditional(3632954889, 2088248713)
                    .AddAdditional(1199458351, 3209000021)
                    ;

                AddReplacementProfile(ownedWithSkyfall, 2);
                
                CubeReplacementProfile ownedWithSkySpire = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                    .AddAdditional(3461973291, 1503181713)
                    .AddAdditional(2006058694, 1503181714)
                    .AddAdditional(1575105860, 1503181715)
                    .AddAdditional(592303238, 1503181716)
                    .AddAdditional(3328512085, 1503181717)
                    .AddAdditional(11838567, 1503181718)
                    .AddAdditional(2786019734, 1503181719)
                    .AddAdditional(501172250, 2553833528)
                    .AddAdditional(2752826359, 2067295656)
                    .AddAdditional(2388981877, 904092407)
                    .AddAdditional(4039842231, 3217177779)
                    .AddAdditional(1018457748, 2067295657)
                    .AddAdditional(4200979110, 904092408)
                    .AddAdditional(1558067031, 3217177780)
                    .AddAdditional(3632954889, 2088248713)
                    .AddAdditional(1199458351, 3209000021);

                AddReplacementProfile(ownedWithSkySpire, 2);
                
                CubeReplacementProfile ownedWithSkyMines = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                    .AddAdditional(3461973291, 107293565)
                    .AddAdditional(2006058694, 107293566)
                    .AddAdditional(1575105860, 107293567)
                    .AddAdditional(592303238, 107293568)
                    .AddAdditional(3328512085, 107293569)
                    .AddAdditional(11838567, 107293570)
                    .AddAdditional(2786019734, 107293571)
                    .AddAdditional(501172250, 2553833528)
                    .AddAdditional(2752826359, 2067295656)
                    .AddAdditional(2388981877, 904092407)
                    .AddAdditional(4039842231, 3217177779)
                    .AddAdditional(1018457748, 2067295657)
                    .AddAdditional(4200979110, 904092408)
                    .AddAdditional(1558067031, 3217177780)
                    .AddAdditional(3632954889, 2088248713)
                    .AddAdditional(1199458351, 3209000021);

                AddReplacementProfile(ownedWithSkyMines, 2);
                
                CubeReplacementProfile ownedWithSkyfallMine = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                     .AddAdditional(3461973291, 107293565)
                     .AddAdditional(2006058694, 107293566)
                     .AddAdditional(1575105860, 107293567)
                     .AddAdditional(592303238, 107293568)
                     .AddAdditional(3328512085, 107293569)
                     .AddAdditional(11838567, 107293570)
                     .AddAdditional(2786019734, 107293571)
                     .AddAdditional(3632954889, 2088248713)
                     .AddAdditional(1199458351, 3209000021);

                AddReplacementProfile(ownedWithSkyfallMine, 2);
                
                
                CubeReplacementProfile owned = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                     .AddAdditional(3461973291, 1824768908)
                     .AddAdditional(2006058694, 1824768909)
                     .AddAdditional(1575105860, 1824768910)
                     .AddAdditional(592303238, 1824768911)
                     .AddAdditional(3328512085, 1824768912)
                     .AddAdditional(11838567, 1824768913)
                     .AddAdditional(2786019734, 1824768914)
                     .AddAdditional(501172250, 2553833528)
                     .AddAdditional(2752826359, 2067295656)
                     .AddAdditional(2388981877, 904092407)
                     .AddAdditional(4039842231, 3217177779)
                     .AddAdditional(1018457748, 2067295657)
                     .AddAdditional(4200979110, 904092408)
                     .AddAdditional(1558067031, 3217177780)
                     .AddAdditional(3632954889, 2088248713)
                     .AddAdditional(1199458351, 3209000021);

                AddReplacementProfile(owned, 2);
                
                CubeReplacementProfile lazor = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                     .AddAdditional(3461973291, 1824768908)
                     .AddAdditional(2006058694, 1824768909)
                     .AddAdditional(1575105860, 1824768910)
                     .AddAdditional(592303238, 1824768911)
                     .AddAdditional(3328512085, 1824768912)
                     .AddAdditional(11838567, 1824768913)
                     .AddAdditional(2786019734, 1824768914)
                     .AddAdditional(3632954889, 2088248713)
                     .AddAdditional(1199458351, 3209000021);

                AddReplacementProfile(lazor, 2);
                
                CubeReplacementProfile rocket = new CubeReplacementProfile(227205318, 227917916, 1931676396, 3559488176)
                     .AddAdditional(3461973291, 1911941376)
                     .AddAdditional(2006058694, 1911941377)
                     .AddAdditional(1575105860, 1911941378)
                     .AddAdditional(592303238, 1911941379)
                     .AddAdditional(3328512085, 1911941380)
                     .AddAdditional(11838567, 1911941381)
                     .AddAdditional(2786019734, 1911941382)
                     .AddAdditional(3632954889, 2088248713)
                     .AddAdditional(1199458351, 3209000021);

                AddReplacementProfile(rocket, 2);
                
                
                // T1 Mine/Orbital Profile
                CubeReplacementProfile profile_T1Mine = new CubeReplacementProfile(3504767074, 46150324, 578334861, 3293765065)
                    .AddAdditional(2295832800, 3795589065)
                    .AddAdditional(2231909735, 3133051372)
                    .AddAdditional(1754827363, 3288882012)
                    .AddAdditional(3920646105, 1661086464);

                // Id 101 holds a separate group, read only by bots whose cubeReplacerId is 101.
                AddReplacementProfile(profile_T1Mine, 101);

                // T2 Mine/Fatboy Profile 
                CubeReplacementProfile profile_T2Fatboy = new CubeReplacementProfile(3504767074, 46150324, 578334861, 3293765065)
                    .AddAdditional(1337963121, 3402350870)
                    .AddAdditional(2929054885, 3809895395);

                // T3 Mine/Fatboy Profile 
                CubeReplacementProfile profile_T3Fatboy = new CubeReplacementProfile(3504767074, 46150324, 578334861, 3293765065)
                    .AddAdditional(2866040116, 299251682)
                    .AddAdditional(3769194911, 3158825472);

                AddReplacementProfile(profile_T3Fatboy, 101);
            }
        }

        /// <summary>
        /// Picks the start-up path: with a bonus manager and the new singleplayer mode, readiness
        /// waits for the data callback; otherwise the spawner is ready at once and the level bots
        /// are injected.
        /// </summary>
        public void OnDependenciesInjected()
        {
            // We add a delay if the new SP mode is enabled
            
            if (aiBonusManager != null && Config.Current.PracticeMode.UseNewSingleplayerMode)
            {
                // Until the callback fires, _isReady stays false and Update returns early, so no
                // machine spawns before the practice data exists.
                aiBonusManager.AddDataLoadedListener(OnUpgradedDataLoaded);

            }
            else
            {
                _isReady = true;
                NewAIBotData.InjectNewAiBots(this);
            }

            // Subscribed on both paths so a world switch stops spawning whichever path is active.
            worldSwitching.OnStartWorldSwitch += OnStartWorldSwitch;
        }

        bool _isWorldSwitching = false;
        /// <summary>
        /// The flag is never cleared here, so once a world switch starts this instance spawns
        /// nothing for the rest of its life.
        /// </summary>
        private void OnStartWorldSwitch()
        {
            _isWorldSwitching = true;
        }
        
        bool _isReady = false;

        /// <summary>
        /// Runs once the practice data has loaded.
        /// </summary>
        void OnUpgradedDataLoaded(SingleplayerData data)
        {
            // Kill counting is hooked only here, so in the level path destroyed machines do not
            // touch the boss counter or the spawn timer.
            destructionReporter.OnMachineDestroyed += OnMachineDestroyed;

            upgradedPracticeData = data;
            // Must follow the data assignment because InitializeReplacementProfiles checks
            // IsUpgraded, which needs upgradedPracticeData to be non-null.
            InitializeReplacementProfiles();
            _upgradedKillsLeftForBoss = data.GetKillCountForNextBoss();
            
            // Set last so Update never sees a ready spawner without its profiles and boss count in
            // place.
            _isReady = true;

        }
        
        /// <summary>
        /// Ignores the local player's own destruction; any other machine, an ally in team mode
        /// included, counts as a kill toward the next boss.
        /// </summary>
        void OnMachineDestroyed(int machineId)
        {
            if (machineId == playerTeamsContainer.localPlayerId)
            {
                return;
            }
            
            // Spawn new machine a bit quicker

            if (Config.Current.PracticeMode.NewSingleplayerIsTeamMode)
            {
                // The timer is overwritten, not shortened: 0.5 seconds in team mode or 4 seconds
                // otherwise, whatever time was left.
                _newSpawnerUpdateTimer = 0.5f;
            }    
            else
            {
                _newSpawnerUpdateTimer = 4f;
            }
            
            _upgradedKillsLeftForBoss--;
        }

        // Use this for initialization
        void Start()
        {
            // Subscribed before the command-line check, so it is done even on runs where the
            // component then removes itself.
            rpAward.OnEarnedRoboPointsSinglePlayer += OnEarnRoboPoints;
            // Arguments are lowercased first, so "-NO-AI" also turns the spawner off.
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg.ToLower().Equals("-no-ai"))
                {
                    // Destroying the component stops all further Update calls, so no AI spawns in
                    // that session.
                    Destroy(this);
                    return;
                }
            }
        }

        /// <summary>
        /// Unseen names count as zero spawns.
        /// </summary>
        private int GetAICountSpawnedInTotal(string name)
        {
            if (!_countAisSpawned.ContainsKey(name))
                return 0;
            return _countAisSpawned[name];
        }

        private void IncrementAICountSpawnedInTotal(string name)
        {
            if (_countAisSpawned.ContainsKey(name))
                _countAisSpawned[name]++;
            else
                _countAisSpawned[name] = 1;
        }


        // Returns the next viable playerId.
        int GetUniqueID()
        {
            var otherPlayerIds = livePlayersContainer.GetLivePlayers(TargetType.Player);

            int uniqueID = 0;
            do
            {
                uniqueID++;
            } while (otherPlayerIds.Contains(uniqueID) || playerTeamsContainer.IsMe(uniqueID, TargetType.Player));

            return uniqueID;
        }

        /// <summary>
        /// Counts the team's members per weapon category, found by looking up each player's robot
        /// class by name, and hands back the team size through teamPlayerCount; a team that does
        /// not exist gives an empty map and a size of zero.
        /// </summary>
        Dictionary<WeaponCategory, int> GetWeaponCategoryCountsForTeam(int team, out int teamPlayerCount)
        {
            Dictionary<WeaponCategory, int> currentTeamCounts = new Dictionary<WeaponCategory, int>();
            if (!playerTeamsContainer.TeamExists(TargetType.Player, team))
            {
                teamPlayerCount = 0;
                return currentTeamCounts;
            }

            var players = playerTeamsContainer.GetPlayersOnTeam(TargetType.Player, team);
            teamPlayerCount = players.Count;
            foreach (var player in players)
            {
                var name = playerNamesContainer.GetPlayerName(player);
                var robotClass = LobbyClientUnity.GetRobotClass(name, 0);
                var category = RobotClassUtility.GetWeaponCategory(robotClass);
                if (currentTeamCounts.TryGetValue(category, out int count))
                {
                    currentTeamCounts[category] = count + 1;
                }
                else
                {
                    currentTeamCounts[category] = 1;
                }
            }

            return currentTeamCounts;
        }

        /// <summary>
        /// Runs one spawn attempt per frame in the data-driven path, or advances the slot timers in
        /// the level path.
        /// </summary>
        void Update()
        {
            if (_isWorldSwitching)
                return;

            // No spawning in multiplayer, before the local ID is registered, before the spawner is
            // ready, or while the game is paused through timeScale.
            if (WorldSwitching.IsMultiplayer() || !playerTeamsContainer.OwnIdIsRegistered() || !_isReady || Time.timeScale == 0f)
                return;

            // The data-driven path needs at least one machine in the data; with none, control
            // falls through to the level path.
            if (IsUpgraded && upgradedPracticeData.aiMachines.Length > 0)
            {
                // We remove ourselves from count
                var otherPlayerIds = livePlayersContainer.GetLivePlayers(TargetType.Player);
                // The live-player count includes the local player when alive, so it is subtracted
                // to count only AI machines against the cap.
                var aliveMachines = otherPlayerIds.Count;
                if (otherPlayerIds.Contains(playerTeamsContainer.localPlayerId))
                {
                    aliveMachines--;
                }

                // Team mode raises the cap so both sides fill up: tier 1 doubles it, other tiers
                // add half with integer division. Example: 4 becomes 8 at tier 1 and 6 otherwise,
                // and 5 becomes 7.
                var maxMachineCount = upgradedPracticeData.maxActiveAiCount;
                // Double so that teams are actually in the map
                if (Config.Current.PracticeMode.NewSingleplayerIsTeamMode)
                {
                    if (LobbyClientUnity.GetMyTier() == 1)
                    {
                        maxMachineCount += maxMachineCount;
                    }
                    else
                    {
                        maxMachineCount += maxMachineCount / 2;
                    }
                }

                // Both the timer and the cap must allow it; otherwise the timer just keeps
                // counting down below.
                if (_newSpawnerUpdateTimer < 0 && aliveMachines < maxMachineCount)
                {
                    // Time to spawn another guy
                    var escalatorLevel = aiBonusManager.GetEnemyMachineEscalatorLevel();
                    // The fresh ID serves both as player ID and as aiIndex, which GetAIIndex
                    // passes through unchanged in this path.
                    var uniqueID = GetUniqueID();

                    var aiTeam = DetermineAITeam(uniqueID);

                    // A boss needs a valid boss for the current escalator level, the kill counter
                    // used up, and an AI team other than the local player's, so allies are never
                    // bosses.
                    var isBossSpawn = upgradedPracticeData.IsAnyBossValid(escalatorLevel) &&
                                      _upgradedKillsLeftForBoss <= 0 && aiTeam != playerTeamsContainer.GetPlayerTeam(TargetType.Player, playerTeamsContainer.localPlayerId);
                    
                    // Weapon-category counts for the chosen team are passed to GetRandomMachine
                    // along with the team size.
                    var counts = GetWeaponCategoryCountsForTeam(aiTeam, out int teamPlayerCount);

                    var machine = upgradedPracticeData.GetRandomMachine(escalatorLevel, isBossSpawn, counts, teamPlayerCount);
                    Utility.Console.Log($"Attempting to spawn Machine.\n Score Escalator Level: {escalatorLevel}\n OC Escalator Level: {aiBonusManager.GetOverclockEscalatorLevel()}. Boss: {isBossSpawn}");
                    // With no machine found, another attempt follows in 0.5 seconds; the boss
                    // counter is kept so a boss can still come on the retry.
                    if (machine is null)
                    {
                        Utility.Console.LogError($"Failed to find machine to spawn! Current escalator level: {escalatorLevel}");
                        _newSpawnerUpdateTimer = 0.5f;
                        return; // Try again a bit quicker
                    }
                    // With no free spawn node nothing spawns and the timer is not reset, so it
                    // stays below zero and the attempt repeats next frame.
                    var spawnNode = aiManager.GetAvailableSpawnPoint(false);
                    if (spawnNode != null)
                    {
                        var bot = new AIBot();
                        // One above the names spawned so far, so the first machine of a name is
                        // numbered 1.
                        var count = GetAICountSpawnedInTotal(machine.robotName) + 1;
                        
                        if (isBossSpawn)
                            bot.botName = $"{machine.robotName} {count} [Boss]";
                        else
                            bot.botName = $"{machine.robotName} {count}";

                        bot.robotClass = machine.robotClass;
                        bot.weaponCategory = machine.weaponCategory;
                        // Custom bots take the branch of SpawnAIMachine that builds the model from
                        // bot data instead of from scene cubes.
                        bot.isCustom = true; //because it is a model data that comes from the save files
                        bot.customModel = machine.model;

                        bot.ShootingInfo = machine.shootingInfo;
                        bot.cubeReplacerId = machine.cubeReplacerId;

                        // An enemy boss at tier 10 or above is moved to team 250, which
                        // DetermineAITeam adds to the opposing team's head count.
                        if (isBossSpawn && !playerTeamsContainer.IsMyTeam(aiTeam) && upgradedPracticeData.tier >= 10)
                        {
                            aiTeam = 250;
                        }

                        // Failures inside the spawn are logged and swallowed by the wrapper, so
                        // the lines below still run even if the machine did not appear.
                        SpawnAIMachineAndMeasureTime(bot, spawnNode, uniqueID, aiTeam, isBossSpawn);
                        
                        // The name count rises whether or not the spawn succeeded, so numbering
                        // can skip values after a failure.
                        IncrementAICountSpawnedInTotal(machine.robotName);

                        if (Config.Current.PracticeMode.NewSingleplayerIsTeamMode)
                        {
                            _newSpawnerUpdateTimer = 0.5f;
                        }
                        else
                        {
                            _newSpawnerUpdateTimer = 2f;
                        }
                        // Spawning a boss restarts the kill countdown from the data for the next
                        // boss.
                        if (isBossSpawn)
                        {
                            _upgradedKillsLeftForBoss = upgradedPracticeData.GetKillCountForNextBoss();
                        }
                    }
                }

                // Counts down every frame in this path, even when no spawn was attempted.
                _newSpawnerUpdateTimer -= Time.deltaTime;

                return;
            }

            // Old logic below

            if (_botsToSpawn.Count == 0)
            {
                // Refills the pending list with every bot of the current level, then drops those
                // already alive.
                _botsToSpawn.AddRange(AISpawnLeveled[_roboSpawnLevel].SpawnableAI);
                for (int i = 0; i < _botsToSpawn.Count; ++i)
                {
                    var bot = _botsToSpawn[i];
                    // The bot's global player ID is its position in its level plus the bot counts
                    // of all earlier levels, plus one. Example: index 1 on level 2 after levels of
                    // 3 and 4 bots gives 8, so ID 9 is checked.
                    int aiIndex = AISpawnLeveled[_roboSpawnLevel].SpawnableAI.IndexOf(bot);
                    for (int j = 0; j < _roboSpawnLevel; ++j)
                        aiIndex += AISpawnLeveled[j].SpawnableAI.Count;
                    if (livePlayersContainer.IsPlayerAlive(TargetType.Player, aiIndex + 1))
                        _botsToSpawn.RemoveAt(i--);
                }
            }
            // Spawns made earlier in this same loop are added to aiManager.NumberActiveMachines
            // when checking the cap, so several slots firing in one frame still respect
            // NumberAIMachinesActive.
            uint spawnedAreaCount = 0;
            for (int i = 0; i < _timeToSpawn.Length; ++i)
            {
                // Only slots still counting down are touched; a slot that fires without spawning,
                // for lack of bots, cap room or a node, still goes idle until FreeSpawnSlot rearms
                // it.
                if (_timeToSpawn[i] > 0f)
                {
                    _timeToSpawn[i] -= Time.deltaTime;
                    if (_timeToSpawn[i] <= 0f)
                    {
                        if (_botsToSpawn.Count > 0)
                        {
                            if (aiManager.NumberActiveMachines + spawnedAreaCount < NumberAIMachinesActive)
                            {
                                int index = UnityEngine.Random.Range(0, _botsToSpawn.Count);
                                // The bot's LargeMachine flag is passed to the spawn-point query.
                                PathNode spawnNode = aiManager.GetAvailableSpawnPoint(_botsToSpawn[index].LargeMachine);
                                if (spawnNode != null)
                                {
                                    AIBot bot = _botsToSpawn[index];
                                    // The level-local index plus one is passed on, and GetAIIndex
                                    // later adds the earlier levels' counts, giving the same
                                    // global ID that the refill step checks.
                                    var aiIndex = AISpawnLeveled[_roboSpawnLevel].SpawnableAI.IndexOf(bot);
                                    SpawnAIMachineAndMeasureTime(bot, spawnNode, aiIndex + 1, DEFAULT_AI_TEAM, false);
                                    _botsToSpawn.RemoveAt(index);
                                    spawnedAreaCount++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outside team mode every AI joins DEFAULT_AI_TEAM. In team mode only teams 0 and 1 are
        /// compared and the smaller wins, with ties going to team 0 because the comparison is
        /// strict.
        /// </summary>
        int DetermineAITeam(int playerId)
        {
            if (!IsUpgraded || !Config.Current.PracticeMode.NewSingleplayerIsTeamMode)
            {
                return DEFAULT_AI_TEAM;
            }

            int[] teamPlayerCounts = new int[2];
            int lowestCountSoFar = int.MaxValue;
            int teamWithLowestCount = int.MaxValue;
            // Skip the last team Id since that is the non team "AI Team"
            for (int i = 0; i < teamPlayerCounts.Length; ++i)
            {
                int count;
                   
                // The local player's team is counted at 1.2 times its size, rounded, so it fills
                // up a little faster than the other side. Example: 5 players count as 6.
                if (i == playerTeamsContainer.GetPlayerTeam(TargetType.Player, playerTeamsContainer.localPlayerId))
                {
                    // We have more of us 
                    count = Mathf.RoundToInt(playerTeamsContainer.GetPlayersCountOnTeam(TargetType.Player, i) * 1.2f);
                    teamPlayerCounts[i] = count;
                }
                else
                {
                    // We want to make the teams add up to the overall map size number to balance out the game - shouldnt count ourself
                    count = playerTeamsContainer.GetPlayersCountOnTeam(TargetType.Player, i) + playerTeamsContainer.GetPlayersCountOnTeam(TargetType.Player, 250);
                    teamPlayerCounts[i] = count;
                }

                if (lowestCountSoFar > count)
                {
                    lowestCountSoFar = count;
                    teamWithLowestCount = i;
                }
            }

            return teamWithLowestCount;
            
        }
        
        /// <summary>
        /// Times the spawn under a label with the bot name and index, and logs any exception so one
        /// bad machine does not stop Update; the measurement ends in both cases.
        /// </summary>
        void SpawnAIMachineAndMeasureTime(AIBot bot, PathNode spawnNode, int aiIndex, int aiTeam, bool isBossSpawn)
        {
            var measure = StopwatchUtil.StartMeasuring($"Spawn AI {bot.botName} (index: {aiIndex})");
            try
            {
                SpawnAIMachine(bot, spawnNode, aiIndex, aiTeam, isBossSpawn);
            }
            catch (Exception ex)
            {
                Utility.Console.LogError(ex);
            }   
            measure.EndMeasuring(true);
        }
        
        /// <summary>
        /// Builds a complete AI machine: choose a replacement profile, build the cube model, build
        /// the graph and physics, set up weapons and movement, place it at the spawn node, register
        /// it, then apply modifiers.
        /// </summary>
        void SpawnAIMachine(AIBot bot, PathNode spawnNode, int aiIndex, int aiTeam, bool isBossSpawn)
        {
            CubeReplacementProfile currentProf = null;
            InstantiatedCube switchAICubes = null;
            // Profiles are used only if any were registered.
            if (replacementProfiles.Count > 0)
            {
                if (IsUpgraded)
                {
                    float rand = UnityEngine.Random.value;
                    // The && binds tighter than ||, so any spawn swaps cubes when the roll is
                    // below 0.333 and a boss also does below 0.425. Example: a roll of 0.4 swaps
                    // only for a boss.
                    bool doReplacement = rand < 0.333f || isBossSpawn && rand < 0.425f;
                    // A cubeReplacerId of zero means the bot never uses replacement.
                    if (doReplacement && bot.cubeReplacerId != 0 )
                    {
                        try
                        {
                            // A missing ID also makes the dictionary indexer below throw, so
                            // either way the catch logs it and leaves currentProf null, and the
                            // bot spawns unchanged.
                            Check.Require(replacementProfiles.ContainsKey(bot.cubeReplacerId), $"AISpawner - failed to find replacement profile ID {bot.cubeReplacerId}");
                            var count = replacementProfiles[bot.cubeReplacerId].Count;
                            // Random.Range with ints excludes the maximum, so 0 to 6·count−1
                            // folded by modulo gives each profile equal weight. Example: 4
                            // profiles give 0 to 23, each remainder six times.
                            currentProf = replacementProfiles[bot.cubeReplacerId][UnityEngine.Random.Range(0, count * 6) % count];
                        }
                        catch (Exception ex)
                        {
                            Utility.Console.LogError(ex);
                            currentProf = null;
                        }
                    }
                }
                else
                {
                    // The level path always draws from id 1 with no roll; if id 1 is missing the
                    // indexer throws, and the wrapper logs the failure and the bot is not spawned.
                    var count = replacementProfiles[1].Count;
                    currentProf = replacementProfiles[1][UnityEngine.Random.Range(0, count * 3) % count];
                }
            }

            bot.ShootingInfo.weaponCategory = bot.weaponCategory;

            // Left empty so AddToExpectedPlayers falls back to the bot's name.
            string playerName1 = "";
            MachineModel machineModel = null;

            // Scale factor for cube health below; at 1 the rounded health values are the catalog
            // ratings unchanged.
            float rangeMaxHealth = 1f;
            // Non-custom bots are rebuilt from the cube GameObjects of their stored machine, one
            // InstantiatedCube per cube.
            if (!bot.isCustom)
            {
                if (machineModel == null)
                {
                    CubeInstance[] botMachine = bot.GetCubes();
                    InstantiatedCube[] cubesToSpawn = new InstantiatedCube[botMachine.Length];
                    for (int i = 0; i < botMachine.Length; ++i)
                    {
                        CubeTypeID cubeTypeId = cubeCatalog.GetCubeType(botMachine[i].gameObject);
                        // The four fixed source IDs checked here differ from those in the custom
                        // branch; only one swap applies per cube, and the swapped ID is not looked
                        // up again.
                        if (currentProf != null)
                        {
                            if (cubeTypeId == 2295832800)
                            {
                                cubeTypeId = (CubeTypeID)currentProf.Cube;
                            }
                            else if (cubeTypeId == 2231909735u)
                            {
                                cubeTypeId = (CubeTypeID)currentProf.Prism;
                            }
                            else if (cubeTypeId == 1754827363u)
                            {
                                cubeTypeId = (CubeTypeID)currentProf.Tetra;
                            }
                            else if (cubeTypeId == 3920646105u)
                            {
                                cubeTypeId = (CubeTypeID)currentProf.Inner;
                            }
                            else if (currentProf.AdditionalReplacements.ContainsKey((uint)cubeTypeId))
                            {
                                cubeTypeId = (CubeTypeID)currentProf.AdditionalReplacements[(uint)cubeTypeId];
                            }
                        }

                        // Data is read for the swapped type, so the new cube's catalog data,
                        // health and shields are used.
                        PersistentCubeData dt = cubeCatalog.CubeTypeDataOf(cubeTypeId).cubeData;

                        // The world position becomes a grid position at the player machine scale,
                        // and the rotation is turned into a rotation index.
                        InstantiatedCube cube = new InstantiatedCube(botMachine[i], dt, GridScaleUtility.WorldToGrid(botMachine[i].transform.position, MachineScale.Get(TargetType.Player)), CubeData.QuatToIndex(botMachine[i].transform.rotation));
                        cube.totalHealth = Mathf.RoundToInt(cubeRating.GetCubeHealth(cubeTypeId) * rangeMaxHealth);
                        // Health is kept at one or more so no cube starts destroyed.
                        if (cube.totalHealth <= 0) cube.totalHealth = 1;
                        cube.health = cube.totalHealth;
                        cube.maxShields = cubeRating.GetCubeShields(cubeTypeId);
                        cube.shields = cube.maxShields;
                        // The shield flag follows the catalog value, so cubes rated at zero
                        // shields get none.
                        cube.hasShield = cube.shields > 0;
                        cubesToSpawn[i] = cube;
                    }

                    machineModel = MachineModel.BuildMachineModelFromCubeList(cubesToSpawn);
                }
            }
            else //boss v2 loading
            {
                // Custom bots build their model from stored data and swap IDs directly in the DTO
                // cubes.
                machineModel = new MachineModel(bot.CustomMachineModel());
                if (currentProf != null)
                {
                    foreach (var cubeData in machineModel.DTO.cubes)
                    {
                        // A base match whose profile slot is zero fails its condition and falls
                        // through to the additional mappings; only one swap applies per cube.
                        if (cubeData.iID == 227205318 && currentProf.Cube != 0)
                        {
                            cubeData.iID = currentProf.Cube;
                        }
                        else if (cubeData.iID == 227917916 && currentProf.Prism != 0)
                        {
                            cubeData.iID = currentProf.Prism;
                        }
                        else if (cubeData.iID == 1931676396 && currentProf.Tetra != 0)
                        {
                            cubeData.iID = currentProf.Tetra;
                        }
                        else if (cubeData.iID == 3559488176 && currentProf.Inner != 0)
                        {
                            cubeData.iID = currentProf.Inner;
                        }
                        else if (currentProf.AdditionalReplacements.ContainsKey(cubeData.iID))
                        {
                            cubeData.iID = currentProf.AdditionalReplacements[cubeData.iID];
                        }
                    }
                }
            }

            // Global index used for the agent, registration, modifiers and spotting; in the
            // data-driven path it is the unique ID unchanged.
            var index = GetAIIndex(aiIndex);

            var preloadedMachine = new PreloadedMachine();

            preloadedMachine.machineModel = machineModel;

            var mapBuilder = new MachineGraphBuilder(cubeFactory, cubeCatalog, cubeRating, _cachedCubeTypeGameObject, null);
            preloadedMachine.machineMap = new MachineMap();

            // The graph fills preloadedMachine.machineMap, which the cube loop below reads to find
            // each cube's GameObject.
            MachineGraph machineGraph = mapBuilder.BuildMachineGraphWithGridLocation(preloadedMachine.machineModel.DTO,
                preloadedMachine.machineMap,
                ref preloadedMachine.hasMegaseat, TargetType.Player, false);
            machineGraph.cluster.SetMachineId(0, true);
            
            // The AI is added as an expected player before the machine is registered by command at
            // the end.
            AddToExpectedPlayers(bot, playerName1);

            preloadedMachine.allCubes = machineGraph.GetAllCubes();

            preloadedMachine.allCubeTransforms = new FasterList<Transform>(preloadedMachine.allCubes.Count);
            FasterList<SettingUpCube> settingUpCubes = new FasterList<SettingUpCube>(preloadedMachine.allCubes.Count);
            foreach (var cube in preloadedMachine.allCubes)
            {
                bool fallOff = true;
                // Boss hardware cubes skip the health scaling; all other cubes are scaled by
                // rangeMaxHealth.
                if (isBossSpawn && cube.persistentCubeData.category == CubeCategory.Hardware)
                {
                    fallOff = false;
                }
                
                if (fallOff)
                {
                    cube.totalHealth = Mathf.RoundToInt(cube.totalHealth * rangeMaxHealth);
                }

                if (cube.totalHealth <= 0)
                    cube.totalHealth = 1; // Don't you dare set to 0
                cube.health = cube.totalHealth;
                var obj = preloadedMachine.machineMap.GetCubeAt(cube.gridPos);
                var trans = obj.transform;
                settingUpCubes.Add(new SettingUpCube(trans, cube));
                preloadedMachine.allCubeTransforms.Add(trans);

                // If several cubes are pilot seats, the last one found becomes the driving seat
                // and the cube handed to the AI agent.
                if (cubeRating.IsPilotSeat(cube.persistentCubeData.cubeType))
                {
                    switchAICubes = cube;
                    preloadedMachine.drivingSeat = trans;
                }

                // Moves the cube's objects onto the AI layers before the physics structure is
                // built.
                SwitchAILayers(trans);
            }

            //New position logic
            Vector3 sourceMinMaxDistance = new Vector3();
            // Lowest and highest cube positions; index 0 holds the minimum and is used later to
            // lift the spawn height.
            Vector3[] machineMinMax = MachineUtility.GetMinAndMaxCubePos(preloadedMachine.allCubeTransforms);
            for (int i = 0; i < 3; i++)
            {
                sourceMinMaxDistance[i] = machineMinMax[1][i] - machineMinMax[0][i];
                if (sourceMinMaxDistance[i] <= 0f)
                {
                    sourceMinMaxDistance[i] = 1f;
                }
            }

            Vector3 spawnPos = spawnNode.position;
            // Colliders are created on the AI collider layer, matching what SwitchAILayers sets on
            // the cubes.
            var collGoParent =  machineGraph.cluster.CreateGameObjectStructure(GameLayers.AICOLLIDERS, PhysicsActivatorRunner.GetTolerance(false, TargetType.Player));
            // Physics are built at the origin with no rotation; the board is moved to the spawn
            // node only after the whole setup.
            var rbData = MachineActivationUtility.RunPhysicsActivation(preloadedMachine, 
                preloadedMachine.allCubeTransforms,
                preloadedMachine.allCubes,
                collGoParent,
                Vector3.zero,
                Vector3.zero,
                Quaternion.identity,
                monoBehaviourFactory,
                preloadedMachine.machineMap,
                TargetType.Player);

            // Weapon managers are created before weapons are looked up, and each weapon found then
            // gets an accuracy tracker built through the factory.
            MachineActivationUtility.CreateEnemyWeaponManagers(weaponFireManagerFactory, monoBehaviourFactory, preloadedMachine, rbData.rigidBody.gameObject, bot.robotClass);
            var allGuns = rbData.rigidBody.gameObject.GetComponentsInChildren<BaseWeapon>();
            foreach (BaseWeapon wep in allGuns)
            {
                monoBehaviourFactory.Build<WeaponAccuracyTracker>(() => wep.gameObject.AddComponent<WeaponAccuracyTracker>());
            }

            preloadedMachine.rbData.Add(rbData);

            preloadedMachine.machineCluster = machineGraph.cluster;

            preloadedMachine.machineBoard = rbData.board;
            preloadedMachine.machineBoard.SetActive(false);
            preloadedMachine.machineBoard.SetActive(true);
            // Cube meshes are batched with the driving seat, so the seat must already be found by
            // the cube loop above.
            MachineMesh.BatchCubes(preloadedMachine.drivingSeat, settingUpCubes, preloadedMachine.drivingSeat, TargetType.Player);
            preloadedMachine.allRenderers = preloadedMachine.machineBoard.GetComponentsInChildren<Renderer>();
            preloadedMachine.allWidgets = preloadedMachine.machineBoard.GetComponentsInChildren<UIWidget>();

            // Control Mapping
            // The pilotSeat is the place where you sit in
            
            float minNegativeY = float.MaxValue;
            var automaticButtonAssignment = new AutomaticButtonAssignment();
            // Controls are assigned relative to the driving seat across all cube transforms.
            automaticButtonAssignment.PopulateCubeControls(preloadedMachine.drivingSeat, preloadedMachine.allCubeTransforms);

            // minNegativeY starts at float.MaxValue, so it always takes the rigidbody's y here.
            var rbPos = rbData.rigidBody.position;

            if (rbPos.y < minNegativeY)
            {
                minNegativeY = rbData.rigidBody.position.y;
            }

            if (bot.isCustom)
            {
                rbData.rigidBody.gameObject.name = bot.botName;
            }
            else
            {
                rbData.rigidBody.gameObject.name = bot.Machine.name;
            }

            // Lifts the spawn by the body's height above its lowest cube plus two grid units at
            // world scale, never lowering it. Example: body at 0, lowest cube at −1.5 and a margin
            // of 0.8 raise the spawn by 2.3.
            spawnPos.y += Mathf.Max(minNegativeY - machineMinMax[0].y + GridScaleUtility.WorldScale(2f, MachineScale.Get(TargetType.Player)),
                0f); // Move up by the needed amount
            // Only machines with cubes get an AI agent, movement managers and collision audio.
            if (preloadedMachine.allCubes.Count > 0)
            {
                var machine = rbData.rigidBody.gameObject;
                var aiMind = aiManager.AddAgent(rbData.rigidBody.gameObject, switchAICubes, preloadedMachine.allCubeTransforms, bot, TotalLifeTime, RespawnAfterStuckTime, StuckThreshold, aiTeam);
                // The agent starts heading to the node after its spawn node and keeps a link back
                // to this spawner.
                aiMind.nextPathNode = spawnNode.NextNode;
                aiMind.mySpawner = this;
                aiMind.aiIndex = index;

                // Each movement manager is created only if the machine has that kind of part;
                // wheels, tank tracks and skis are driven through the agent's input wrapper.
                var wheels = machine.GetComponentsInChildren<CubeWheel>();
                if (wheels.Length > 0)
                {
                    var wheelManager = new WheelManager();
                    wheelManager.InitialiseMachineWheels(rbData.rigidBody, aiMind.moveMachine.inputWrapper, ticker, wheels);
                    preloadedMachine.machineInfo.AddManager(wheelManager);
                }

                var speedMan = new SpeedometerManagerRemote();
                speedMan.Initialise(rbData.rigidBody, ticker);
                
                var hoverBlades = machine.GetComponentsInChildren<CubeHoverBlade>();
                if (hoverBlades.Length > 0)
                {
                    var hoverManager = new HoverBladeManager();
                    hoverManager.InitialiseMachineHoverBlades(machine, modifierContainer, ticker, hoverBlades);
                    preloadedMachine.machineInfo.AddManager(hoverManager);
                }

                var tankTracks = machine.GetComponentsInChildren<CubeTankTrack>();
                if (tankTracks.Length > 0)
                {
                    var trackManager = new TankTrackManager();
                    trackManager.InitialiseMachineTankTracks(rbData.rigidBody, aiMind.moveMachine.inputWrapper, ticker, true,
                        modifierContainer, null, tankTracks);
                    // Track graphics are updated before the track manager is stored with the
                    // machine.
                    TankTrackGraphics.UpdateTrackGraphics(preloadedMachine, cameraHelper);
                    preloadedMachine.machineInfo.AddManager(trackManager);
                }

                var jets = machine.GetComponentsInChildren<CubeJet>();
                if (jets.Length > 0)
                {
                    var jetManager = new ThrusterManager();
                    jetManager.InitialiseMachineThrusters(machine, modifierContainer, ticker, jets);
                    preloadedMachine.machineInfo.AddManager(jetManager);
                }

                var skis = machine.GetComponentsInChildren<CubeSki>();
                if (skis.Length > 0)
                {
                    var skiManager = new SkiManager();
                    
                    skiManager.Initialize(rbData.rigidBody, ceilingHeightManager, modifierContainer, aiMind.moveMachine.inputWrapper, ticker, skis);
                    preloadedMachine.machineInfo.AddManager(skiManager);
                }

                machine.AddComponent<CollisionAudio>();
            }

            // The machine faces from its spawn node toward the next node on the path.
            var rotation = Quaternion.LookRotation(spawnNode.NextNode.position - spawnNode.position);
            rbData.board.transform.position = spawnPos;
            rbData.board.transform.rotation = rotation;

            Utility.Console.SystemLog("Spawning AI Bot " + index);
            // Registration uses the global index, team and bot name; the modifiers below are keyed
            // by the same index.
            RegisterAIMachineCommand registerCmd = commandFactory.Build<RegisterAIMachineCommand>(index, aiTeam, bot.botName, preloadedMachine);
            registerCmd.Execute();
            
            // Overclock effects are added only when the fire timing supports overclocking.
            var overClockable = preloadedMachine.fireTiming as IOverclockable;
            if (overClockable != null)
            {
                overclockerEffectsEngine.AddComponentForRemote(index, overClockable);
            }

            if (IsUpgraded)
            {
                // Don't do this stuff if you're on the team mode since that
                // generally makes the enemy wayyyy more powerful across the
                // board (because of additional enemies, OC ability stuff etc)
                if (!(Config.Current.PracticeMode.NewSingleplayerIsTeamMode))
                {
                    if (bot.ShootingInfo.modifier != 0)
                    {
                        // A non-zero shooting modifier from the machine data is applied to this
                        // AI's index.
                        modifierContainer.SetModifier(index, 110000, $"practice_mod_{110000}",
                            bot.ShootingInfo.modifier);
                    }

                    // At local tier 11 or above, a non-zero bonus from the practice data is also
                    // applied.
                    if (LobbyClientUnity.GetMyTier() >= 11 && upgradedPracticeData.additionalDamageBonusAgainstMega != 0)
                    {
                        modifierContainer.SetModifier(index, 110000, $"practice_mega_mod_{110000}",
                            upgradedPracticeData.additionalDamageBonusAgainstMega);
                    }

                    // A health modifier is set only when the factor differs from one, clamped to
                    // the 0–1 range.
                    if (rangeMaxHealth != 1f)
                    {
                        modifierContainer.SetModifier(index, (int) CustomModifierTarget.RobotHealth, $"practice_mod_{(int) CustomModifierTarget.RobotHealth}",
                            Mathf.Clamp01(rangeMaxHealth));
                    }
                }
            }

            // Bosses are marked as spotted at once; a failure there is logged so the spawn still
            // counts.
            if (isBossSpawn)
            {
                try
                {
                    spotManager.RemoteEnemySpottedReceived(index);
                }
                catch (Exception ex)
                {
                    Utility.Console.LogError(ex);
                }
            }
            
        }

        /// <summary>
        /// Turns the level-local ID into a global one by adding the bot counts of all earlier
        /// levels. Example: 2 on level 2 after levels of 3 and 4 bots gives 9; the data-driven path
        /// returns the ID unchanged.
        /// </summary>
        int GetAIIndex(int aiIndex)
        {
            if (IsUpgraded)
            {
                return aiIndex;
            }

            var index = aiIndex;
            for (int j = 0; j < _roboSpawnLevel; ++j)
                index += AISpawnLeveled[j].SpawnableAI.Count;
            return index;
        }

        /// <summary>
        /// Moves every object under the cube, the cube included, from the machine-cube layer to the
        /// AI-cube layer, then puts every collider's object on the AI collider layer, which
        /// overrides the first pass for those objects.
        /// </summary>
        private void SwitchAILayers(Transform cube)
        {
            Transform[] children = cube.GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                if (child.gameObject.layer == GameLayers.MCUBES)
                {
                    child.gameObject.layer = GameLayers.AICUBES;
                }
            }
            Collider[] col = cube.GetComponentsInChildren<Collider>();
            foreach (Collider c in col)
            {
                c.gameObject.layer = GameLayers.AICOLLIDERS;
            }
        }

        /// <summary>
        /// Climbs one level per call once points strictly exceed the threshold, and only when a
        /// next level exists and the threshold is positive. Example: a threshold of 100 climbs at
        /// 101, not at 100.
        /// </summary>
        public void OnEarnRoboPoints(int numRoboPoints)
        {
            _numRPsSpawnedThisSpawnLevel += numRoboPoints;
            if (_roboSpawnLevel < (AISpawnLeveled.Count - 1) && AISpawnLeveled[_roboSpawnLevel].NumRPsToNextSpawnLevel > 0 &&
                _numRPsSpawnedThisSpawnLevel > AISpawnLeveled[_roboSpawnLevel].NumRPsToNextSpawnLevel)
            {
                _numRPsSpawnedThisSpawnLevel = 0;
                _roboSpawnLevel++;
                // A fresh empty list makes Update refill from the new level next frame; bots still
                // pending from the old level are dropped.
                _botsToSpawn = new List<AIBot>();
                Utility.Console.Log("Climbed escalator to level " + _roboSpawnLevel);
            }
        }

        private void AddToExpectedPlayers(AIBot aiBot, string robotName)
        {
            // An empty robot name falls back to the bot name, which AddAIPlayer also gets as its
            // second argument.
            if (string.IsNullOrEmpty(robotName)) robotName = aiBot.botName;

            LobbyClientUnity.AddAIPlayer(new LobbyServiceLayer.PlayerDataDependency(aiBot.botName, robotName, aiBot.weaponCategory, (uint)aiBot.armourTier, aiBot.robotClass), aiBot.botName);
        }
    }
}
