/*
 * Unity component for an electroplate cube that hands its shield logic to an InternalElectroplate,
 * created once injection finishes, and keeps the rendering and audio side itself. Each tick it
 * raises OnElectroPlateTick with network time unless the game is paused. UpdateShieldVFX and the
 * sound methods are the outputs: they set shader parameters and post Fabric audio events on this
 * GameObject. Materials using the shield-glow or outline shaders are collected in Start and again
 * on recolouring. Level-ups scale the charging-disabled time from the value captured in Awake.
 */
using System;
using System.Collections.Generic;
using CustomClasses.Cubes;
using Simulation;
using UnityEngine;
using Color = UnityEngine.Color;

using Random = System.Random;
public class ElectroplateCube : MonoBehaviour, Svelto.IoC.IInitialize, IOverclockable, IOverclockableForRemotePlayer, INotifyMachineRecoloured, Framework.Tick.ITickable, IGetDistanceFromCamera, ISkipCubeCombining
{
#pragma warning disable 0649
    [Svelto.IoC.Inject(true)]
    internal MachineSpawnDispatcher spawnDispatcher
    {
        private get; set;
    }
    
    [Svelto.IoC.Inject(true)]
    internal PlayerTeamsContainer playerTeamsContainer
    {
        private get; set;
    }

    [Svelto.IoC.Inject(true)]
    internal ElectroplatesManager electroplatesManager
    {
        private get; set;
    }

    [Svelto.IoC.Inject(true)]
    internal HealthTracker healthTracker
    {
        private get; set;
    }

    [Svelto.IoC.Inject(true)]
    internal Simulation.SpectateTarget specatateTarget
    {
        private get; set;
    }
#pragma warning restore 0649

    public float chargingDisabledTime = 10f;

    public float rechargeTime = 2f;

    // Expose these values to unity
    public float glowMaxValue = 5f;
    public float blipSpeedMaxValue = 0.5f;
    public float outlineMaxGlow = 1f;
    private InternalElectroplate _internalElectroplate;

    internal event Action<float> OnElectroPlateTick = delegate(float a) {};

    /// <summary>
    /// Write-only; the value is dropped until the InternalElectroplate exists after injection.
    /// </summary>
    public float distanceFromCamera
    {
        set
        {
            if (_internalElectroplate != null)
            {
                _internalElectroplate.distanceFromCamera = value;
            }
        }
    }

    public void OnDependenciesInjected()
    {
        // Passes all five injected services to the new InternalElectroplate; OnEnable skips
        // forwarding to it until this has run.
        _internalElectroplate = new InternalElectroplate(this);

        _internalElectroplate.InjectDependencies(spawnDispatcher, playerTeamsContainer, electroplatesManager, specatateTarget, healthTracker);
    }

    public void LevelUp(OverclockerLevelData levelData)
    {
        // Scales the Awake-time base rather than the current value, so level-ups don't compound:
        // base 10 with factor 0.8 gives 8 every time that factor is applied.
        chargingDisabledTime = _initialChargingDisabledTime * levelData.electroplateRechargeTime;

        _internalElectroplate.LevelUp(levelData);
    }

    private static readonly string ShieldGlowShaderName = "Shield_Glow";
    private List<Material> _shieldGlowingMaterials;

    private static readonly string OutlineShaderName = "Robocraft/Custom Glow";
    private static readonly string OutlineGlowParam = "_EmStr";
    private List<Material> _outlineGlowingMaterials;

    private static readonly string GlowShaderParamName = "_GlowStrength";
    private static readonly string BlipSpeedParamName = "_blipSpeed";

    private static readonly string ShieldsRechargingSound = "KUB_kube_elecplate_repair";
    private static readonly string ShieldsDeactivatedSound = "KUB_kube_elecplate_deactivate";
    private static readonly string ShieldsDeactivatedPlayerSound = "KUB_kube_elecplate_deactivate_player";
    private static readonly string ShieldsWarningSound = "KUB_kube_elecplate_warning_loop";

    
    private Vector4 _blipSpeedShaderParameter;

    private float _initialChargingDisabledTime;

    void Awake()
    {
        _shieldGlowingMaterials = new List<Material>();
        _outlineGlowingMaterials = new List<Material>();
        // Captured before any level-up, so LevelUp always scales from the inspector value.
        _initialChargingDisabledTime = chargingDisabledTime;
    }

    void OnDestroy()
    {
        // Clears the reference after the inner object is destroyed, so later callbacks that check
        // for null skip it.
        if (_internalElectroplate != null)
        {
            _internalElectroplate.OnDestroy();
            _internalElectroplate = null;
        }
    }

    void OnEnable()
    {
        // Adding on enable and removing on disable keeps Tick running only while the component is
        // active.
        TickBehaviour.Instance.Add(this);

        if (_internalElectroplate != null)
        {
            _internalElectroplate.OnEnable();
        }
    }

    void OnDisable()
    {
        TickBehaviour.Instance.Remove(this);

        _internalElectroplate.OnDisable();
    }

    void Start()
    {
        GatherMaterials();
    }

    private Renderer[] _rendererCache;

    void GatherMaterials()
    {
        // Renderers are cached on first use, so renderers added under this object later are not
        // scanned.
        if (_rendererCache == null)
        {
            _rendererCache = GetComponentsInChildren<Renderer>(true);
        }

        for (int i = 0; i < _rendererCache.Length; i++)
        {
            // Renderer.materials returns per-renderer material instances, so parameter changes
            // affect only this cube.
            Material[] materials = _rendererCache[i].materials;
            foreach (Material mat in materials)
            {
                // Only need material references for shaders we're actually going to use.
                if (mat.shader.name == ShieldGlowShaderName)
                {
                    _shieldGlowingMaterials.Add(mat);
                }
                else if (mat.shader.name.StartsWith(OutlineShaderName))
                {
                    _outlineGlowingMaterials.Add(mat);
                }
            }
        }
    }

    public void Tick(float deltaSec)
    {
        // do not continue to deplete shield while game is paused
        if (Time.timeScale != 0f)
        {
            // Listeners get network time, not deltaSec.
            OnElectroPlateTick(NetworkTime.FloatTime);
        }
    }

    public void PlayZeroShieldWarningLoop()
    {
        Fabric.EventManager.Instance.PostEvent(ShieldsWarningSound, Fabric.EventAction.PlaySound, null, base.gameObject);
    }

    public void StopZeroShieldWarningLoop()
    {
        Fabric.EventManager.Instance.PostEvent(ShieldsWarningSound, Fabric.EventAction.StopSound, null, base.gameObject);
    }

    public void PlayZeroShieldsSound()
    {
        Fabric.EventManager.Instance.PostEvent(ShieldsDeactivatedSound, Fabric.EventAction.PlaySound, null, base.gameObject);
    }

    public void PlayZeroShieldsSoundFeedback()
    {
        Fabric.EventManager.Instance.PostEvent(ShieldsDeactivatedPlayerSound, Fabric.EventAction.PlaySound, null, base.gameObject);
    }

    public void StopRechargingSound()
    {
        Fabric.EventManager.Instance.PostEvent(ShieldsRechargingSound, Fabric.EventAction.StopSound, null, base.gameObject);
    }

    public void StartRechargingSound()
    {
        Fabric.EventManager.Instance.PostEvent(ShieldsRechargingSound, Fabric.EventAction.PlaySound, null, base.gameObject);
    }

    internal void UpdateShieldVFX(float shieldPercentage01, float glowStrengthMult)
    {
        // Worked example: shield 0.5, blipSpeedMaxValue 0.5 and multiplier 1 make the offset term
        // 0, so y is 0.25. Each extra unit of multiplier adds 0.001.
        _blipSpeedShaderParameter.y = (shieldPercentage01 * blipSpeedMaxValue) + (((glowStrengthMult * 0.001f) - 0.001f));

        for (int i = 0; i < _shieldGlowingMaterials.Count; i++)
        {
            Material mat = _shieldGlowingMaterials[i];
            mat.SetFloat(GlowShaderParamName, shieldPercentage01 * glowMaxValue);
            mat.SetVector(BlipSpeedParamName, _blipSpeedShaderParameter);
        }

        for (int i = 0; i < _outlineGlowingMaterials.Count; i++)
        {
            Material mat = _outlineGlowingMaterials[i];
            // Outline glow grows with the square of the multiplier: shield 0.5, multiplier 2 and
            // outlineMaxGlow 1 give 0.5*2*2*1 = 2.
            mat.SetFloat(OutlineGlowParam, shieldPercentage01 * glowStrengthMult * glowStrengthMult * outlineMaxGlow);
        }
    }

    
    public void OnMachineRecoloured(bool isEnemy, int colourTeamId)
    {
        // Machine recolored, so lets recache our exported materials list
        GatherMaterials();
    }
}
