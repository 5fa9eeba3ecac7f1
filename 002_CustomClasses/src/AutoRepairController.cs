/*
 * Restores a robot's damaged cubes with a staged repair animation. At injection it loads each
 * damaged cube's stored health from a service and, if any exist, asks the server to repair them.
 * When the garage builds the initial machine, each damaged cube gets that stored health and a
 * MachinePartDarkener queued in _repairAnimations, and the health bar is set from the same values.
 * When the mothership GUI flow completes, a TaskRunner coroutine launches the queued animations in
 * order through _currentAnimationListNode, a pointer that destroyed darkeners and the instant
 * finish on world switch also move.
 */
using System.Collections;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

internal sealed class AutoRepairController : IWaitForFrameworkDestruction, IInitialize
{
    /// <summary>
    /// Overwritten by InjectData with the configured duration times 1.1, so with the default
    /// duration of 1 it becomes 1.1 seconds.
    /// </summary>
    private float _baseRepairAnimationTime = 2f;
    /// <summary>
    /// Grows with the damaged-cube count: base 1.1, 0.05 extra per cube and 20 cubes give 2.1
    /// seconds; SpeedUpRepair zeroes _cubeCount, dropping this back to the base.
    /// </summary>
    private float RepairAnimationTime => _baseRepairAnimationTime + Config.Current.Mothership.RobotRepairAnimation.AdditionalRepairTimePerCube * _cubeCount;
    
    public event System.Action OnStartRepair = delegate { };
    public event System.Action OnFinishRepair = delegate { };
    

    private float _fadeInDuration;
    private float _launchAnimationPeriod;
    
    private LinkedList<RepairAnimationData> _repairAnimations;
    private LinkedListNode<RepairAnimationData> _currentAnimationListNode;
    

    /// <summary>
    /// Each entry keeps its own list node, so a destroyed darkener's entry can be unlinked without
    /// searching the list.
    /// </summary>
    private class RepairAnimationData
    {
        public MachinePartDarkener machinePartDarkener { get; set;}
        public LinkedListNode<RepairAnimationData> animationListElement { get; set;}
        public int cubeDamage { get; set; }
    }
    
    /// <summary>
    /// Keys are packed grid positions, matching the keys Byte3.GridKey builds in InitHealthBar,
    /// mapped to each damaged cube's stored health; filled by OnLoadSuccess and consumed by
    /// HandleOnInitialMachineBuilt.
    /// </summary>
    private Dictionary<uint, uint> _damageData;
    private int _cubeCount;

    [Inject(true)]
    internal IMachineMap machineMap { private get; set; }
    [Inject(true)]
    internal IServiceRequestFactory serviceFactory { private get; set; }
    [Inject(true)]
    internal InitialMothershipGUIFlow initialMothershipGUIFlow { private get; set; }
    [Inject(true)]
    internal WorldSwitching worldSwitch { private get; set; }
    [Inject(true)]
    internal GaragePresenter garage { private get; set;}
    [Inject(true)]
    internal Mothership.MachineEditorBatcher batcher { private get; set; }
    
    public MothershipHealthBarView healthBar { private get; set; }
    public RepairTimerDisplay repairInfoDisplay { private get; set; }
    
    
    
    public bool needToRepair { get; private set; }
    public bool repairing { get; private set; }

    internal void SpeedUpRepair(bool instant = false)
    {
        if (!repairing || !needToRepair || _speedMult < 1f)
            return;

        
        // Non-instant calls use max(1.75, 3 - 0.01 × cubes): 50 cubes give 2.5, while 200 cubes
        // hit the 1.75 floor.
        if (!instant)
            _speedMult = Mathf.Max(1.75f, 3f - _cubeCount * 0.01f);
        else
            _speedMult = 1000;
        
        
        // Zeroing the count shortens RepairAnimationTime to its base before the launch period is
        // recalculated.
        _cubeCount = 0;
        
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_VFX_AutoRepair_Loop");
        RecalculateLaunchPeriod();
    }
    
    public void InjectData(
        float repairAnimationDuration,
        Material whiteOutMaterial,
        float scaleUpDuration,
        float fadeInDuration)
    {
        _baseRepairAnimationTime = repairAnimationDuration * 1.1f;
        _fadeInDuration = fadeInDuration;
    }

    public void OnDependenciesInjected()
    {
        // When the feature is off nothing is loaded or subscribed, and OnFrameworkDestroyed skips
        // unsubscribing by the same check.
        if(!Config.Current.Mothership.RobotRepairAnimation.Enabled)
        {
            needToRepair = false;
            return;
        }
        
        LoadRepairData();
        
        // HandleOnInitialMachineBuilt reads _damageData, so the load response must arrive before
        // the machine is built.
        garage.OnInitialMachineBuilt += HandleOnInitialMachineBuilt;
        initialMothershipGUIFlow.OnMothershipFlowCompleted += HandleOnMothershipFlowCompleted;
    }

    public void OnFrameworkDestroyed()
    {
        if (!Config.Current.Mothership.RobotRepairAnimation.Enabled)
            return;

        garage.OnInitialMachineBuilt -= HandleOnInitialMachineBuilt;
        initialMothershipGUIFlow.OnMothershipFlowCompleted -= HandleOnMothershipFlowCompleted;
        worldSwitch.OnWorldSwitchStarting -= FinishRepairInstantaneously;
    }
    
    /// <summary>
    /// Subscribed only while a repair is pending; fills the health bar, ends the repair, then
    /// instantly repairs every remaining darkener whose animation has not started.
    /// </summary>
    private void FinishRepairInstantaneously()
    {
        if (!needToRepair)
            return;
        
        worldSwitch.OnWorldSwitchStarting -= FinishRepairInstantaneously;
        
        healthBar.InstantRepair();
        // RepairComplete clears repairing, so a running coroutine stops at its next frame.
        RepairComplete();
        
        if (_currentAnimationListNode == null)
            _currentAnimationListNode = _repairAnimations.First;
        
        while(_currentAnimationListNode != null)
        {
            if (!_currentAnimationListNode.Value.machinePartDarkener.HasAnimationStarted())
                _currentAnimationListNode.Value.machinePartDarkener.InstantRepair();
            _currentAnimationListNode = _currentAnimationListNode.Next;
        }
        _repairAnimations.Clear();
    }
    
    private void LoadRepairData()
    {
        var loadDamagedCubesRequest = serviceFactory.Create<ILoadDamagedCubesRequest>();
        loadDamagedCubesRequest.SetAnswer(new ServiceAnswer<LoadDamagedCubesResult>(OnLoadSuccess, OnRequestFails));
        loadDamagedCubesRequest.Execute();
    }
    
    private void OnLoadSuccess(LoadDamagedCubesResult result)
    {
        // The result's dictionary is copied, so the later Clear affects only this copy.
        _damageData = new Dictionary<uint, uint>(result.cubesWeRepair);
        _cubeCount = _damageData.Count;
        
        //repair all cubes on server
        if (_damageData.Count > 0)
        {
            var repairCubesRequest = serviceFactory.Create<IRepairDamagedCubesRequest>();
            repairCubesRequest.SetAnswer(new ServiceAnswer(OnRequestFails));
            repairCubesRequest.Execute();
        }
    }

    private void OnRequestFails(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }
    
    /// <summary>
    /// One-shot handler: it builds the animations, and it arms the world-switch shortcut only when
    /// at least one cube was found in the machine map.
    /// </summary>
    private void HandleOnInitialMachineBuilt()
    {
        garage.OnInitialMachineBuilt -= HandleOnInitialMachineBuilt;
        InitializeAnimations(_damageData);
        if (_repairAnimations.Count > 0)
        {
            needToRepair = true;
            worldSwitch.OnWorldSwitchStarting += FinishRepairInstantaneously;
        }

        _damageData.Clear();
    }
    
    private void InitializeAnimations(Dictionary<uint, uint> damageData)
    {
        _repairAnimations = new LinkedList<RepairAnimationData>();
        foreach (KeyValuePair<uint, uint> kvPair in damageData)
        {
            var byte3 = Byte3.KeyGrid(kvPair.Key);
            var machineCell = machineMap.GetCellAt(byte3);
            // Cubes missing from the machine map are logged and get neither a health change nor an
            // animation.
            if (machineCell == null)
            {
                Utility.Console.LogError($"Could not find cube at {byte3}, skipping animations.");
                continue;
            }
            var instantiatedCube = machineCell.info;
            
            var machinePartDarkener = machineCell.gameObject.AddComponent<MachinePartDarkener>();

            instantiatedCube.health = (int)kvPair.Value;

            var cubesToBatch = new FasterList<InstantiatedCube>();
            if (instantiatedCube.persistentCubeData.DoBatching)
            {
                machinePartDarkener.InitializeForAutoRepair(_fadeInDuration, instantiatedCube, batcher);
                cubesToBatch.Add(instantiatedCube);
            }
            else
            {
                machinePartDarkener.InitializeForAutoRepair(_fadeInDuration, instantiatedCube);
            }

            if (cubesToBatch.Count > 0)
                batcher.UpdateDamagedColor(cubesToBatch);

            var repairData = new RepairAnimationData();
            // Health the animation restores: total 100 with stored 40 gives 60, which the health
            // bar gains when this cube's animation launches.
            repairData.cubeDamage = instantiatedCube.totalHealth - (int)kvPair.Value;
            repairData.machinePartDarkener = machinePartDarkener;
            
            _repairAnimations.AddLast(repairData);
            repairData.animationListElement = _repairAnimations.Last;
            // repairData is declared inside the loop, so each callback captures its own entry.
            machinePartDarkener.OnMachinePartDarkenerDestroyed = delegate { HandleOnMachinePartDarkenerDestroyed(repairData); };
        }
        
        if (_repairAnimations.Count > 0)
        {
            RecalculateLaunchPeriod();
            InitHealthBar(damageData);
        }
    }
    
    /// <summary>
    /// If one fade per animation fits (0.25 × 4 = 1.0 &lt; 2.1), launches are one fade apart;
    /// otherwise the gap shrinks so the last starts one fade before RepairAnimationTime ends, e.g.
    /// 20 animations give (2.1 − 0.25) / 19 ≈ 0.097.
    /// </summary>
    private void RecalculateLaunchPeriod()
    {
        if (_fadeInDuration * _repairAnimations.Count < RepairAnimationTime)
        {
            _launchAnimationPeriod = _fadeInDuration;
            return;
        }
        
        if (_repairAnimations.Count > 1)
        {
            _launchAnimationPeriod = (RepairAnimationTime - _fadeInDuration) / (_repairAnimations.Count - 1);
        }
    }
    
    /// <summary>
    /// Current health sums each damaged cube's stored value and every other cube's full health,
    /// while the maximum sums full health: two 100-health cubes, one stored at 40, give 140 of 200.
    /// </summary>
    private void InitHealthBar(Dictionary<uint, uint> damageData)
    {
        int totalHealth = 0;
        int maxHealth = 0;
        
        var allInstantiatedCubes = machineMap.GetAllInstantiatedCubes();
        foreach (var cube in allInstantiatedCubes)
        {
            uint cubeKey = Byte3.GridKey(cube.gridPos.x, cube.gridPos.y, cube.gridPos.z);
            uint cubeHealth = (uint)cube.totalHealth;
            if (damageData.TryGetValue(cubeKey, out var cubeDamage))
            {
                cubeHealth = cubeDamage;
            }

            totalHealth += (int) cubeHealth;
            maxHealth += cube.totalHealth;
        }
        
        healthBar.InitializeValues(totalHealth, maxHealth);
    }
    
    /// <summary>
    /// The callback is swapped for a no-op so this entry is handled once, and health is added only
    /// if the coroutine had not already added it when launching the animation.
    /// </summary>
    private void HandleOnMachinePartDarkenerDestroyed(RepairAnimationData repairAnimationData)
    {
        repairAnimationData.machinePartDarkener.OnMachinePartDarkenerDestroyed = delegate { };
        repairAnimationData.machinePartDarkener.InstantRepair();
        
        if (!repairAnimationData.machinePartDarkener.HasAnimationStarted())
            healthBar.AddHealth(repairAnimationData.cubeDamage);
        
        //if we destroy currently animated cube, move to next
        if (_currentAnimationListNode == repairAnimationData.animationListElement)
            _currentAnimationListNode = _currentAnimationListNode.Next;
        
        // The pointer must move before Remove, because a removed LinkedListNode reports Next as
        // null.
        _repairAnimations.Remove(repairAnimationData.animationListElement);
        
        if (_repairAnimations.Count == 0)
        {
            RepairComplete();
        }
    }
    
    private void HandleOnMothershipFlowCompleted()
    {
        initialMothershipGUIFlow.OnMothershipFlowCompleted -= HandleOnMothershipFlowCompleted;
        // _repairAnimations is created in HandleOnInitialMachineBuilt, so the machine must be
        // built first; the count check also guarantees the coroutine's first node exists.
        if (_repairAnimations.Count > 0)
            StartRepairAnimation();
    }

    private void StartRepairAnimation()
    {
        TaskRunner.Instance.Run(PlayCubeRepairAnimation(RepairAnimationTime, () =>
        {
            repairInfoDisplay.gameObject.SetActive(true);
            OnStartRepair();
        }));
    }
    
    /// <summary>
    /// Reached from the instant path or when the last darkener is destroyed; it clears both flags,
    /// stops the loop sound and hides the timer.
    /// </summary>
    private void RepairComplete()
    {
        repairing = false;
        needToRepair = false;
        
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_VFX_AutoRepair_End");
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_VFX_AutoRepair_Loop", Fabric.EventAction.StopSound);
        
        repairInfoDisplay.gameObject.SetActive(false);
        OnFinishRepair();
    }
    
    /// <summary>
    /// The first animation launches at once; the rest are paced by _launchAnimationPeriod divided
    /// by _speedMult.
    /// </summary>
    private IEnumerator PlayCubeRepairAnimation(float repairTime, System.Action onStart)
    {
        repairing = true;
        
        onStart();
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_VFX_AutoRepair_Loop");
        
        _currentAnimationListNode = _repairAnimations.First;
        
        float elapsedTime = 0f;
        
        healthBar.AddHealth(_currentAnimationListNode.Value.cubeDamage);
        _currentAnimationListNode.Value.machinePartDarkener.PlayRepairAnimation();
        _currentAnimationListNode = _currentAnimationListNode.Next;
        
        while (_currentAnimationListNode != null)
        {
            if (!repairing)
                yield break;
            
            elapsedTime += Time.deltaTime;
            // Period 0.1, speed 2 and 0.12 s elapsed give floor(2.4) = 2 launches, and the
            // remaining 0.02 s carries into the next frame.
            int toLaunch = Mathf.FloorToInt(elapsedTime * _speedMult / _launchAnimationPeriod);
            for (int i = 0; i < toLaunch; i++)
            {
                if (_currentAnimationListNode == null)
                    break;
                
                healthBar.AddHealth(_currentAnimationListNode.Value.cubeDamage);
                _currentAnimationListNode.Value.machinePartDarkener.PlayRepairAnimation();
                _currentAnimationListNode = _currentAnimationListNode.Next;
            }

            if (toLaunch > 0)
                elapsedTime -= toLaunch * _launchAnimationPeriod / _speedMult;
            
            yield return null;
        }
        // Only repairing is cleared here; needToRepair stays set until RepairComplete runs.
        repairing = false;
    }

    /// <summary>
    /// Launch-rate multiplier where 1 is normal speed; only SpeedUpRepair raises it.
    /// </summary>
    private float _speedMult = 1;
}
