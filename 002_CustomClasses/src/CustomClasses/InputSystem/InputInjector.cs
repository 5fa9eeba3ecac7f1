/*
 * Extends Rewired's loaded input data with extra categories, actions and default bindings. Run
 * reads the private lists of the UserData object by reflection and adds to them. It then builds
 * the actions (whose builders also add controller maps and key bindings) and registers each action
 * under its category. Next it moves one existing build binding onto the first new action and gives
 * the player with rewired id 1 default map entries for every category. Last it wraps the actions
 * and keyboard maps in new read-only collections. Nothing here checks for earlier additions, so a
 * second run would add the categories and actions again.
 */
using System.Collections.Generic;
using CustomClasses.Utils;
using Rewired;
using Rewired.Data;
using Rewired.Data.Mapping;
using Utility;

namespace CustomClasses.InputSystem;

internal static class InputInjector
{
    // Last index of the actions/keybinds defined in InputActions.cs
    public const int LAST_DEFAULT_ACTION_ID = 71;
    
    /// <summary>
    /// Only 6, 50 and 103 to 106 are created by CreateNewCategories; the other ids are used as
    /// given. CAT_FIGHT also makes DefaultKeybindInfo.Build bind into the keyboard map of category
    /// 2.
    /// </summary>
    public const int CAT_GENERAL = 0;
    public const int CAT_BUILD = 1;
    public const int CAT_FIGHT = 3;
    public const int CAT_CHAT = 4;
    public const int CAT_UNUSED = 5;
    public const int CAT_REPLAY = 6;
    public const int CAT_SPECIAL = 50;
    
    public const int CAT_WEAPON_RAILGUN = 103;
    public const int CAT_WEAPON_NANO = 104;
    public const int CAT_MOVEMENT_WALKER_LEG = 105;
    public const int CAT_CUBE_CAMERA = 106;

    /// <summary>
    /// Run once after Inputs are loaded.
    /// </summary>
    /// <param name="manager">Input Manager</param>
    public static void Run(InputManager manager)
    {
        UserData _userData = manager.userData;
        List<Player_Editor> players = ReflectionUtils.GetField<List<Player_Editor>>(_userData, "players");
        List<InputAction> actions = ReflectionUtils.GetField<List<InputAction>>(_userData, "actions");
        List<InputBehavior> inputBehaviours = ReflectionUtils.GetField<List<InputBehavior>>(_userData, "inputBehaviors");
        List<InputCategory> inputCategories = ReflectionUtils.GetField<List<InputCategory>>(_userData, "actionCategories");
        List<InputLayout> keyboardLayouts = ReflectionUtils.GetField<List<InputLayout>>(_userData, "keyboardLayouts");
        List<ControllerMap_Editor> keyboardMaps = ReflectionUtils.GetField<List<ControllerMap_Editor>>(_userData, "keyboardMaps");
        List<ControllerMap_Editor> mouseMaps = ReflectionUtils.GetField<List<ControllerMap_Editor>>(_userData, "mouseMaps");
        List<ControllerMap_Editor> joystickMaps = ReflectionUtils.GetField<List<ControllerMap_Editor>>(_userData, "joystickMaps");
        List<InputMapCategory> inputMapCategories = ReflectionUtils.GetField<List<InputMapCategory>>(_userData, "mapCategories");
        // The category map object is updated through its own AddCategory and AddAction methods in
        // UpdateActionCatMap.
        ActionCategoryMap actionCategoryMap = ReflectionUtils.GetField<ActionCategoryMap>(_userData, "actionCategoryMap");
        List<ActionCategoryMap.Entry> actionCategoryMapList =
            ReflectionUtils.GetField<List<ActionCategoryMap.Entry>>(actionCategoryMap, "list");

        // Categories go in before the actions that name them.
        CreateNewCategories(inputCategories, inputMapCategories);

        // actionCategory has an index of 0 for Player BUILD, 3 for Player FIGHT
        // based off of the default xml, edit this if that ever changes

        List<InputAction> newActions;
        // Besides returning the actions, this call adds keyboard and mouse maps and default key
        // bindings into the lists passed in. Those same lists are later handed to
        // UpdateDefaultInputMaps and wrapped below.
        CreateNewInputActions(out newActions, keyboardMaps, mouseMaps, joystickMaps);

        // The new actions take ids 72 to 89, after the default ones.
        actions.AddRange(newActions);


        // Must follow CreateNewInputActions, since it reads each built action's id and category.
        UpdateActionCatMap(actionCategoryMap, newActions);
        // Reassigns the existing build binding of action 19 to id 72.
        UpdateDefaultKeybinding(keyboardMaps);
        // Runs after the builders, so the maps they added for new categories become player
        // defaults too.
        UpdateDefaultInputMaps(players, keyboardMaps, mouseMaps, joystickMaps);
        
        // Since we update the lists, we need to update the read-only lists that Rewired gets their data from.
        
        ReflectionUtils.SetProperty(_userData, "Actions_readOnly", new System.Collections.ObjectModel.ReadOnlyCollection<InputAction>(actions));
        ReflectionUtils.SetProperty(_userData, "KeyboardMaps_readOnly", new System.Collections.ObjectModel.ReadOnlyCollection<ControllerMap_Editor>(keyboardMaps));

    }

    /// <summary>
    /// Each category uses one builder for both its InputCategory and InputMapCategory, so the two
    /// lists receive entries with the same id, name and label, in the same order.
    /// </summary>
    private static void CreateNewCategories(List<InputCategory> inputCategories, List<InputMapCategory> inputMapCategories)
    {
        var newInputCategory = new InputCategoryBuilder(CAT_REPLAY, "Replays", "Battle Replays", true);
        inputCategories.Add(newInputCategory.Build());
        inputMapCategories.Add(newInputCategory.BuildMap());
        
        newInputCategory = new InputCategoryBuilder(CAT_SPECIAL, "Special", "Special", true);
        inputCategories.Add(newInputCategory.Build());
        inputMapCategories.Add(newInputCategory.BuildMap());
        
        newInputCategory = new InputCategoryBuilder(CAT_WEAPON_RAILGUN, "RailGun", "Rail Gun", true);
        inputCategories.Add(newInputCategory.Build());
        inputMapCategories.Add(newInputCategory.BuildMap());
        
        newInputCategory = new InputCategoryBuilder(CAT_WEAPON_NANO, "Nano", "Nano", true);
        inputCategories.Add(newInputCategory.Build());
        inputMapCategories.Add(newInputCategory.BuildMap());
        
        newInputCategory = new InputCategoryBuilder(CAT_MOVEMENT_WALKER_LEG, "WalkerLeg", "Walker Leg", true);
        inputCategories.Add(newInputCategory.Build());
        inputMapCategories.Add(newInputCategory.BuildMap());
        
        
        newInputCategory = new InputCategoryBuilder(CAT_CUBE_CAMERA, "CubeCamera", "Camera Cube", true);
        inputCategories.Add(newInputCategory.Build());
        inputMapCategories.Add(newInputCategory.BuildMap());
    }

    /// <summary>
    /// incrActions is pre-incremented before each add, so ids run from 71 + 1 = 72 for
    /// ToggleComIndicator to 71 + 18 = 89 for DisableCamera. Ids follow statement order: inserting
    /// an action in the middle renumbers every later one, and UpdateDefaultKeybinding depends on 72
    /// staying ToggleComIndicator.
    /// </summary>
    private static void CreateNewInputActions(out List<InputAction> newActions, List<ControllerMap_Editor> keyboardMaps, List<ControllerMap_Editor> mouseMaps, List<ControllerMap_Editor> joystickMaps)
    {
        newActions = new List<InputAction>();
        
        // Increase the LAST_ACTION_ID for each action added so they don't override and just increment by one
        
        int incrActions = 0;
        
        // No default key here; it takes over action 19's build binding through
        // UpdateDefaultKeybinding.
        var newInputAction = new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, "ToggleComIndicator", "Toggle CoM Indicator", false,
            CAT_BUILD);
        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, "ToggleUI", "Toggle UI", false,
                CAT_GENERAL).AddDefaultKeybind(KeyboardKeyCode.End, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, InputActions.OPEN_SCOREBOARD, "Open Scoreboard", false,
                CAT_FIGHT).AddDefaultKeybind(KeyboardKeyCode.Tab, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, InputActions.REPLAY_SLOWDOWN, "Slow Down Playback", false,
                CAT_REPLAY).AddDefaultKeybind(KeyboardKeyCode.DownArrow, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, InputActions.REPLAY_SPEEDUP, "Speed Up Playback", false,
                CAT_REPLAY).AddDefaultKeybind(KeyboardKeyCode.UpArrow, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, InputActions.REPLAY_PAUSE, "Pause Playback", false,
                CAT_REPLAY).AddDefaultKeybind(KeyboardKeyCode.Space, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, InputActions.AR_BLINK, "Activate Yeet Module", false,
                CAT_SPECIAL).AddDefaultKeybind(KeyboardKeyCode.E, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, InputActions.UNDO_ACTION, "Undo Action", false,
                CAT_BUILD).AddDefaultKeybind(KeyboardKeyCode.Z, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, "TakeScreenshot", "Capture Screenshot", false,
                CAT_GENERAL).AddDefaultKeybind(KeyboardKeyCode.F2, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, "RailReload", "Reload", false,
                CAT_WEAPON_RAILGUN).AddDefaultKeybind(KeyboardKeyCode.R, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID, "NanoIntelligentAimToggle", "Toggle Smart Aim", false,
                CAT_WEAPON_NANO).AddDefaultKeybind(KeyboardKeyCode.R, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID,
                InputActions.OPEN_ROBOT_SWITCHER, "Open Robot Switcher", true,
                CAT_SPECIAL).AddDefaultKeybind(KeyboardKeyCode.G, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID,
                InputActions.TOGGLE_PAINT_MODE, "Toggle Paint Mode", true,
                CAT_BUILD).AddDefaultKeybind(KeyboardKeyCode.BackQuote, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());


        // Paint Brush sits in CAT_UNUSED, is not user-assignable and gets no default key, so the
        // builders create no controller map for that category.
        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID,
                    InputActions.PAINT_BRUSH, "Paint Brush", true,
                    CAT_UNUSED)
                .SetUserAssignable(false);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID,
                    InputActions.PAINT_BUCKET, "Paint Bucket [sup](in Paint Mode)[/sup]", true,
                    CAT_BUILD)
                .AddDefaultKeybind(KeyboardKeyCode.LeftControl, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID,
                    InputActions.DISABLE_LEGS, "Disable Legs", true,
                    CAT_MOVEMENT_WALKER_LEG)
                .AddDefaultKeybind(KeyboardKeyCode.X, keyboardMaps, mouseMaps, joystickMaps);

        newActions.Add(newInputAction.Build());

        // Sprint gets no default key.
        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID,
                    InputActions.SPRINT, "Sprint", true,
                    CAT_BUILD);

        newActions.Add(newInputAction.Build());
        
        newInputAction =
            new InputActionBuilder(++incrActions + LAST_DEFAULT_ACTION_ID,
                    InputActions.DISABLE_CAMERA, "Toggle Camera Cube", true,
                    CAT_CUBE_CAMERA)
                .AddDefaultKeybind(KeyboardKeyCode.C, keyboardMaps, mouseMaps, joystickMaps);
        
        newActions.Add(newInputAction.Build());
    }


    /// <summary>
    /// Walks the new actions in order. A category is added to the map the first time one of its
    /// actions appears, then each action id is registered under its category. categoryId is the
    /// value written by reflection in InputActionBuilder.Build.
    /// </summary>
    private static void UpdateActionCatMap(ActionCategoryMap actionCategoryMap, List<InputAction> newActions)
    {
        
        foreach (var action in newActions)
        {
            if (actionCategoryMap.IndexOfCategory(action.categoryId) == -1)
            {
                actionCategoryMap.AddCategory(action.categoryId);
            }
            actionCategoryMap.AddAction(action.categoryId, action.id);
        }
    }


    /// <summary>
    /// Any element in a build keyboard map that points at action 19 is re-pointed to 72, the first
    /// new action; elements in other categories keep action 19.
    /// </summary>
    private static void UpdateDefaultKeybinding(List<ControllerMap_Editor> keyboardMaps)
    {
        
        foreach (var keyboardMap in keyboardMaps)
        {

            if (keyboardMap.categoryId == CAT_BUILD) // FIGHT category doesn't exist in this list
            {
                foreach (ActionElementMap actionKey in keyboardMap.actionElementMaps)
                {
                    if (actionKey.actionId == 19)
                    {
                        ReflectionUtils.SetField(actionKey, "_actionId", 72);
                    }
                }
            }
        }
        
    }
    /// <summary>
    /// Only the Player_Editor with id 1 is changed. Its current default category ids for keyboard,
    /// mouse and joystick are collected into sets. Each global map whose category is not yet a
    /// default then adds one enabled mapping. Adding to the set at the same time keeps several maps
    /// of one category from producing duplicate entries.
    /// </summary>
    private static void UpdateDefaultInputMaps(List<Player_Editor> players, List<ControllerMap_Editor> keyboardMaps, List<ControllerMap_Editor> mouseMaps, List<ControllerMap_Editor> joystickMaps)
    {
        foreach (var player in players)
        {
            if (player.id == 1) // ID 1 for the player rewiredId. PlayerID is the network ID, which I don't know why they aren't the same.
            {
                HashSet<int> currentDefaultCategoryKeyboard = new HashSet<int>(); 
                HashSet<int> currentDefaultCategoryMouse = new HashSet<int>();
                HashSet<int> currentDefaultCategoryJoystick = new HashSet<int>();
                
                foreach (var currCat in player.defaultKeyboardMaps)
                {
                    // Only keyboard and mouse defaults are logged.
                    Console.Log($"Found default keyboard map: {currCat.categoryId}, {currCat.enabled}");
                    currentDefaultCategoryKeyboard.Add(currCat.categoryId);
                }
                foreach (var currCat in player.defaultMouseMaps)
                {
                    Console.Log($"Found default mouse map: {currCat.categoryId}, {currCat.enabled}");
                    currentDefaultCategoryMouse.Add(currCat.categoryId);
                }
                foreach (var currCat in player.defaultJoystickMaps)
                {
                    currentDefaultCategoryJoystick.Add(currCat.categoryId);
                }


                // As it's the index presets, we can just assume that mouseMaps index 0, keyboardMaps index 0
                // and joyMaps index 0 are the same for all 3 possible config types.
                foreach (var newMaps in keyboardMaps)
                {
                    // For example, a keyboard map made for category 106 by the builders is not yet
                    // among the player's defaults, so an enabled mapping for 106 is appended.
                    if (!currentDefaultCategoryKeyboard.Contains(newMaps.categoryId))
                    {
                        currentDefaultCategoryKeyboard.Add(newMaps.categoryId);
                        player.defaultKeyboardMaps.Add(new Player_Editor.Mapping(true, newMaps.categoryId,
                            0));
                    }
                }
                foreach (var newMaps in mouseMaps)
                {
                    if (!currentDefaultCategoryMouse.Contains(newMaps.categoryId))
                    {
                        currentDefaultCategoryMouse.Add(newMaps.categoryId);
                        player.defaultMouseMaps.Add(new Player_Editor.Mapping(true, newMaps.categoryId,
                            0));
                    }
                }
                // The builders add no joystick maps, so this covers only joystick categories
                // already in the list but missing from the player's defaults.
                foreach (var newMaps in joystickMaps)
                {
                    if (!currentDefaultCategoryJoystick.Contains(newMaps.categoryId))
                    {
                        currentDefaultCategoryJoystick.Add(newMaps.categoryId);
                        player.defaultJoystickMaps.Add(new Player_Editor.Mapping(true, newMaps.categoryId,
                            0));
                    }
                }
            }
        }
    }
}
