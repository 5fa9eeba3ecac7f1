using System.Collections.Generic;
using Simulation;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Holds the crosshair sprites for each weapon kind, builds a crosshair for each, shows the one
/// matching the current weapon and updates it every frame while visible.
/// </summary>
public sealed class CrosshairWidget : MonoBehaviour
{
    public NormalCrosshairInfo NormalCrosshair;
    public PlasmaCrosshairInfo PlasmaCrosshair;
    public RailGunCrosshairInfo RailGunCrosshair;
    public NanoBeamCrosshairInfo NanoBeamCrosshair;
    public float HitColourDuration = 0.1f;

    [Inject(true)]
    internal CrosshairController crosshairController { private get; set; }

    readonly Dictionary<CrosshairType, CrosshairBase> _crosshairs = new Dictionary<CrosshairType, CrosshairBase>();
    readonly Dictionary<CrosshairType, GameObject> _roots = new Dictionary<CrosshairType, GameObject>();
    CrosshairBase _current;
    bool _visible = true;

    void Start()
    {
        Add(CrosshairType.Normal, NormalCrosshair.CrosshairParent,
            new CrosshairBase(NormalCrosshair.CrosshairParent, NormalCrosshair.CrosshairParent, crosshairController, this));
        Add(CrosshairType.Plasma, PlasmaCrosshair.CrosshairParent,
            new CrosshairPlasma(PlasmaCrosshair.ColourableSpritesParent, PlasmaCrosshair.MoveableSpritesParent, crosshairController, this));
        Add(CrosshairType.Rail, RailGunCrosshair.littleParent.transform.parent.gameObject,
            new CrosshairRail(RailGunCrosshair.littleParent, RailGunCrosshair.littleParent, crosshairController, this));
        GameObject nanoRoot = NanoBeamCrosshair.RangeIndicator.transform.parent.gameObject;
        Add(CrosshairType.NanoBeam, nanoRoot, new CrosshairNanoBeam(nanoRoot, nanoRoot, crosshairController, this));

        crosshairController.UpdateCrosshair += ShowCurrentCrosshair;
        crosshairController.SetCrosshairVisibility += SetVisible;
        ShowCurrentCrosshair();
    }

    void OnDestroy()
    {
        if (crosshairController == null)
            return;

        crosshairController.UpdateCrosshair -= ShowCurrentCrosshair;
        crosshairController.SetCrosshairVisibility -= SetVisible;
        foreach (CrosshairBase crosshair in _crosshairs.Values)
            crosshairController.UnRegisterCrosshair(crosshair);
    }

    void Add(CrosshairType type, GameObject root, CrosshairBase crosshair)
    {
        _crosshairs[type] = crosshair;
        _roots[type] = root;
        crosshairController.RegisterCrosshair(crosshair);
    }

    void ShowCurrentCrosshair()
    {
        CrosshairType current = crosshairController.GetCrossHairType();
        _current = _crosshairs[current];
        foreach (KeyValuePair<CrosshairType, GameObject> root in _roots)
            root.Value.SetActive(_visible && root.Key == current);
    }

    void SetVisible(bool visible)
    {
        _visible = visible;
        ShowCurrentCrosshair();
    }

    void Update()
    {
        if (_visible && _current != null)
            _current.UpdateCrosshair();
    }
}
