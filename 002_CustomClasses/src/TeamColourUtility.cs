/*
 * Recolours a machine's renderers, particle systems and lights by team, and tells its
 * INotifyMachineRecoloured components. SetRobotTeamColors fills the handler and colour tables
 * through InitMaterialHandlers on first use or when forced. It then picks a TeamColourHandler by
 * team id and, depending on its flags, restores alpha, tints particles and lights, and notifies
 * listeners. In the colour tables, key 0 is the friendly slot and key 1 the enemy slot, with green
 * and orange in Halloween battles. CleanUp resets the lazy flag and clears the handlers, the
 * material map and the listener cache, so the next recolour builds them again.
 */
using Simulation.TeamColouring;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class TeamColourUtility
{
    #region MODDERS ACCESSIBLE VARIABLES

    /// NEEDED BY MODDERS /// DICTIONARY OF TEAM ID - TEAM COLOUR HANDLER
    /// MODDERS USE THIS TO ADD TO OR OVERRIDE THE TeamColourUtility.MaterialHandlerDictionary ENTRIES
    /// (MaterialHandlerDictionary is mapped with teamID -- 0 : Blue, 1 : Red, 250 : special team)
    public static Dictionary<int, TeamColourHandler> MaterialHandlerDictionary
    {
        // Returns the live dictionary. Entries added before the first recolour, or before a forced
        // one, are wiped, because InitMaterialHandlers clears it first.
        get
        {
            return _materialHandlers;
        }
    }

    /// <summary>
    /// Clears and then refills every table, so calling it again never hits a duplicate key. It
    /// reads the Halloween flag on each call, so the palette follows whatever battle type is
    /// current.
    /// </summary>
    internal static void InitMaterialHandlers()
    {
        // Clear handlers
        _materialHandlers.Clear();

        // Add handlers -- Default blue and Red handlers

        if (LobbyClientUnity.isHalloweenBattle)
        {
            _materialHandlers.Add(0, new MaterialTeamColourHandlerHalloweenGreen());
            _materialHandlers.Add(1, new MaterialTeamColourHandlerHalloweenOrange());
        }
        else
        {
            _materialHandlers.Add(0, new MaterialTeamColourHandlerBlue());
            _materialHandlers.Add(1, new MaterialTeamColourHandlerRed());
        }

        // Add special handler
        _materialHandlers.Add(250, new MaterialTeamColourHandler250());

        // Custom machine light colours -- for all machines that aren't team 250
        lightColours.Clear();

        if (LobbyClientUnity.isHalloweenBattle)
        {
            lightColours.Add(0, new Color(0.2f, 0.7f, 0.02f));
            lightColours.Add(1, MaterialTeamColourHandlerHalloweenOrange.DefaultColour);
        }
        else
        {
            lightColours.Add(0, new Color(0f, 0.5f, 1f));
            lightColours.Add(1, new Color(1f, 0.01f, 0.05f));
        }

        // Colours for particles on all machines but team 250
        particleColours.Clear();

        if (LobbyClientUnity.isHalloweenBattle)
        {
            particleColours.Add(0, new Color(0.15f, 0.7f, 0f));
            particleColours.Add(1, MaterialTeamColourHandlerHalloweenOrange.ProtoniumColour);
        }
        else
        {
            particleColours.Add(0, new Color(0f, 0.431f, 1f));
            particleColours.Add(1, new Color(1f, 0.01f, 0.05f));
        }

        uiColours.Clear();

        if (LobbyClientUnity.isHalloweenBattle)
        {
            uiColours.Add(0, new Color(0.2f, 0.7f, 0f));
            uiColours.Add(1, new Color(0.9f, 0.3f, 0.01f));
        }
        else
        {
            // The friendly UI colour comes from PlayerColours rather than a fixed value.
            uiColours.Add(0, PlayerColours.playerColor);
            uiColours.Add(1, new Color(0.9f, 0.011f, 0f));
        }
    }

    #endregion

    #region CALLED BY GAME

    /// THE FUNCTION FOR ACTUALLY RECOLOURING A MACHINE'S PARTS
    /// THIS IS CALLED BY THE GAME. MODDERS SHOULDN'T NEED TO USE THIS UNLESS SPECIFICALLY TARGETING VANILLA MACHINES / USING PARTS OF VANILLA WITH THEIR MACHINES
    public static void SetRobotTeamColors(bool isEnemy, GameObject root, int teamId, bool colorLights = false, bool color250lights = true, bool notifyOfRecolouring = false,
        bool forceUpdate = false, bool visualsOnly = false, bool transparent = false, bool setLaserColour = true, bool enableEffect = true)
    {
        // Builds the tables lazily. forceUpdate rebuilds them even when already set, which throws
        // away any runtime edits made to the handler or colour tables.
        if (!_initialized || forceUpdate)
        {
            InitMaterialHandlers();
            _initialized = true;
        }

        // Passing true includes inactive children, so hidden parts are tinted too.
        Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);

        TeamColourHandler handler;

        // A registered handler is used only for ids above 10: id 250 gets the special handler. Any
        // other id goes to slot 0 when friendly or when the id is 16000, and to slot 1 otherwise.
        // For example, an enemy with id 5 uses handler 1, and an unregistered friendly id of 300
        // uses handler 0. Slots 0 and 1 must exist, or the indexer throws.
        if (teamId > 10 && _materialHandlers.TryGetValue(teamId, out handler))
        {
            handler.HandleRenderers(renderers, teamId);
        }
        else if (!isEnemy || teamId == 16000)
        {
            _materialHandlers[0].HandleRenderers(renderers, teamId);
        }
        else
        {
            _materialHandlers[1].HandleRenderers(renderers, teamId);
        }

        // Tinted copies get their original's alpha back, so see-through parts stay see-through.
        if (transparent)
            KeepOriginalAlpha(renderers);

        // Laser beams and trails are particle systems.
        if (setLaserColour)
            ColourParticles(isEnemy, root, teamId);

        // && binds tighter than ||, so lights change when colorLights is set, or when the team is
        // 250 and color250lights is left at its default of true.
        if (colorLights || teamId == 250 && color250lights)
            ColourLights(isEnemy, root, teamId);

        // The listeners (weapons among them) swap their effects for the new colours.
        if (notifyOfRecolouring && enableEffect && !visualsOnly)
            NotifyMachineRecoloured(isEnemy, root, teamId);
    }

    #endregion

    #region CALLED INTERANLLY

    /// <summary>
    /// Only materials found as keys in teamColouredToOriginalMatDict are changed. Because
    /// sharedMaterials is edited, every renderer that uses the same material sees the new alpha.
    /// </summary>
    static void KeepOriginalAlpha(Renderer[] renderers)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            Material[] materials = renderers[i].sharedMaterials;
            for (int j = 0; j < materials.Length; j++)
            {
                Material original;
                if (materials[j] != null && teamColouredToOriginalMatDict.TryGetValue(materials[j], out original))
                {
                    Color colour = materials[j].color;
                    colour.a = original.color.a;
                    materials[j].color = colour;
                }
            }
        }
    }

    /// <summary>
    /// Reads particleColours keys 0 and 1 without filling them itself, so the tables must already
    /// be set up. The multiplier scales all four channels, alpha included: 0.5 turns the enemy
    /// colour (1, 0.01, 0.05, 1) into (0.5, 0.005, 0.025, 0.5).
    /// </summary>
    public static void ColourParticles(bool isEnemy, GameObject root, int teamId, float colorMultiplier = 1f)
    {
        ParticleSystem[] particles = root.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = particles.Length - 1; i >= 0; i--)
        {
            GameObject particleObject = particles[i].gameObject;

            // Objects are skipped when they carry the custom tag, the Unity tag, or either name
            // suffix, checked without regard to case.
            if (CustomTags.Instance != null && CustomTags.Instance.CompareTag(particleObject, CustomTagEnum.DontTeamColor))
                continue;

            if (particles[i].CompareTag(Strings.DontColorParticles) ||
                particleObject.name.EndsWithIgnoreCase(Strings.DontColorParticles) ||
                particleObject.name.EndsWithIgnoreCase(Strings.NoTeamColor))
                continue;

            if (teamId == 250)
            {
                // Team 250 ignores the tables: one named object gets a redder orange, and every
                // other system gets an amber tone.
                if (particleObject.name == "Back_pulse_FX_L1")
                {
                    particles[i].startColor = new Color(0.981f, 0.2f, 0.0f) * colorMultiplier;
                }
                else
                {
                    particles[i].startColor = new Color(0.8f, 0.4f, 0.0f) * colorMultiplier;
                }
            }
            else if (isEnemy)
            {
                particles[i].startColor = TeamColourUtility.particleColours[1] * colorMultiplier;
            }
            else
            {
                particles[i].startColor = TeamColourUtility.particleColours[0] * colorMultiplier;
            }
        }
    }

    /// <summary>
    /// For team 250 the intensity and range are scaled from their current values, so each repeat
    /// call compounds them: an intensity of 1 becomes 2, then 4.
    /// </summary>
    public static void ColourLight(bool isEnemy, Light light, int teamId)
    {
        if (light.CompareTag("DontColorParticles"))
        {
            return;
        }

        if (teamId == 250)
        {
            light.color = new Color(1f, 0.75f, 0.0f);
            light.intensity *= 2;
            light.range *= 1.25f;
        }
        else
        {
            if (isEnemy)
            {
                light.color = TeamColourUtility.lightColours[1];
            }
            else
            {
                light.color = TeamColourUtility.lightColours[0];
            }
        }
    }

    public static void ColourLights(bool isEnemy, GameObject root, int teamId)
    {
        // With no argument, only lights on active objects are found, unlike the renderer and
        // particle lookups.
        Light[] lights = root.GetComponentsInChildren<Light>();
        for (int i = 0; i < lights.Length; i++)
        {
            ColourLight(isEnemy, lights[i], teamId);
        }
    }

    /// <summary>
    /// Sends the notification through TaskRunner so that listeners are told after the current frame
    /// has rendered.
    /// </summary>
    internal static void NotifyMachineRecolouredDelayed(bool isEnemy, GameObject root, int teamId)
    {
        TaskRunner.Instance.Run( NotifyMachineRecolouredDelayed_Task(isEnemy, root, teamId) );
    }

    static IEnumerator NotifyMachineRecolouredDelayed_Task (bool isEnemy, GameObject root, int teamId)
    {
        // A null root stops the task before the wait.
        if (root == null)
            yield break;

        yield return WaitCache.WaitForEndOfFrame();

        NotifyMachineRecoloured(isEnemy, root, teamId);
    }

    /// <summary>
    /// Listeners are cached under the root's hash code. The first call scans every MonoBehaviour,
    /// including inactive ones, and stores the ones that implement the interface. Later calls reuse
    /// that list, so components added after the first scan are not told until CleanUp empties the
    /// cache.
    /// </summary>
    internal static void NotifyMachineRecoloured(bool isEnemy, GameObject root, int teamId)
    {      
        int key = root.GetHashCode();
        List<INotifyMachineRecoloured> list;
        if (_notifyCache.TryGetValue(key, out list))
        {
            for (int i = 0, count = list.Count; i < count; ++i)
            {
                list[i].OnMachineRecoloured(isEnemy, teamId);
            }
            return;
        }
        
        MonoBehaviour[] componentsInChildren = root.GetComponentsInChildren<MonoBehaviour>(true);
        List<INotifyMachineRecoloured> recoloured = new List<INotifyMachineRecoloured>();
        // The list goes into the cache before it is filled, and the loop then adds each listener
        // and notifies it in a single pass.
        _notifyCache.Add(key, recoloured);
        foreach (MonoBehaviour component in componentsInChildren)
        {
            INotifyMachineRecoloured test = component as INotifyMachineRecoloured;
            if (test != null)
            {
                recoloured.Add(test);
                test.OnMachineRecoloured(isEnemy, teamId);
            }
        }
    }

    #endregion

    /// <summary>
    /// Maps a root's hash code to its listeners; only CleanUp empties it.
    /// </summary>
    private static Dictionary<int, List<INotifyMachineRecoloured>> _notifyCache = new Dictionary<int, List<INotifyMachineRecoloured>>();

    #region LEVEL CHANGE

    /// <summary>
    /// Each handler runs its own CleanUp before the table is cleared, since afterwards they can no
    /// longer be reached. The colour tables are left as they are until the next
    /// InitMaterialHandlers clears them.
    /// </summary>
    internal static void CleanUp()
    {
        _initialized = false;

        Log( "MachineTeamColourUtility.CleanUp" );

        teamColouredToOriginalMatDict.Clear();

        foreach(var handler in _materialHandlers.Values)
        {
            handler.CleanUp();
        }

        _materialHandlers.Clear();

        if (_notifyCache.Count > 0)
        {
            Log(" MachineTeamColourUtility.CleanUp -- Clean notifyCache");
            _notifyCache = new Dictionary<int, List<INotifyMachineRecoloured>>();
        }
    }

    static void Log(string t)
    {
        Utility.Console.Log(t);
    }

    #endregion

    #region MODDER ACCESSED VARIABLES

    /// <summary>
    /// Maps each team-tinted material to the material it came from; KeepOriginalAlpha reads the
    /// alpha back from it, and CleanUp clears it.
    /// </summary>
    internal static Dictionary<Material, Material> teamColouredToOriginalMatDict = new Dictionary<Material, Material>();
    private static Dictionary<int, TeamColourHandler> _materialHandlers = new Dictionary<int, TeamColourHandler>();

    /// MODDERS CAN CHANGE THESE AT RUNTIME TO CHANGE THE COLOUR OF VARIOUS LIGHTS ON RECOLOURED MACHINES
    /// ONLY USED FOR MACHINES OTHER THAN TEAM 250, WHEN THEIR LIGHTS ARE RECOLOURED
    public static readonly Dictionary<int, Color> lightColours = new Dictionary<int, Color>();

    /// MODDERS CAN CHANGE THESE AT RUNTIME TO CHANGE THE COLOUR OF PARTICLES ON RECOLOURED MACHINES
    public static readonly Dictionary<int, Color> particleColours = new Dictionary<int, Color>();

    #endregion

    /// WHETHER THE DICTIONARIES HAVE BEEN SET UP YET
    static bool _initialized = false;

    #region MODDERS ONLY

    /// MODDERS CAN EDIT THE UI COLOURS SO THAT THE MINI-MAP UI COLOURS MATCH WHAT YOU WANT
    public static readonly Dictionary<int, Color> uiColours = new Dictionary<int, Color>();

    #endregion

}
