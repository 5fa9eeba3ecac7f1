/*
 * Builds a Rewired input action and writes its private fields by reflection. The constructor fixes
 * id, name and category and defaults to a user-assignable button; the chained setters change those
 * defaults and return the builder. When AddDefaultKeybind was called, Build also edits the
 * controller map lists it was given. It makes sure keyboard and mouse maps exist for the category,
 * then appends one key binding for the action. These edits happen on every Build call, so building
 * the same builder twice adds the binding twice.
 */
using System.Collections.Generic;
using CustomClasses.Utils;
using Rewired;
using Rewired.Data.Mapping;

namespace CustomClasses.InputSystem;

internal class InputActionBuilder
{
    private int _id;
    private string _name;
    private InputActionType _type;
    private string _descriptiveName; // Displayed in Settings Menu

    /// <summary>
    /// Never assigned here, so every built action carries behavior id 0.
    /// </summary>
    private int _behaviorId;
    private bool _userAssignable;
    private int _categoryId;

    private DefaultKeybindInfo _defaultKeybindInfo;

    internal InputActionBuilder(int id, string name, string descriptiveName, bool isNew, int category)
    {
        _id = id;
        _name = name;
        _categoryId = category;
        if (isNew)
        {
            // Format the Name of the Input Action in menu to include "[NEW]"
            _descriptiveName = FastConcatUtility.FastConcat("[ffebc7]",descriptiveName,
                " [sup][ffd894][NEW]");
        }
        else
        {
            _descriptiveName = descriptiveName;
        }

        _userAssignable = true;
        _type = InputActionType.Button;
    }

    internal InputActionBuilder SetUserAssignable(bool userAssignable)
    {
        _userAssignable = userAssignable;
        return this;
    }

    internal InputActionBuilder SetInputActionType(InputActionType inputActionType)
    {
        _type = inputActionType;
        return this;
    }

    internal InputActionBuilder AddDefaultKeybind(KeyboardKeyCode keyCode, List<ControllerMap_Editor> keyboardMaps, List<ControllerMap_Editor> mouseMaps, List<ControllerMap_Editor> joystickMaps)
    {
        // Only stores the key and the list references; nothing is changed until Build runs.
        _defaultKeybindInfo = new DefaultKeybindInfo(keyCode, keyboardMaps, mouseMaps, joystickMaps);
        return this;
    }

    internal InputAction Build()
    {
        var newInputAction = new InputAction();

        ReflectionUtils.SetField(newInputAction, "_id", _id);
        ReflectionUtils.SetField(newInputAction, "_name", _name);
        ReflectionUtils.SetField(newInputAction, "_descriptiveName", _descriptiveName);
        ReflectionUtils.SetField(newInputAction, "_type", _type);
        ReflectionUtils.SetField(newInputAction, "_behaviorId", _behaviorId);
        ReflectionUtils.SetField(newInputAction, "_userAssignable", _userAssignable);
        ReflectionUtils.SetField(newInputAction, "_categoryId", _categoryId); // Build category ID

        // The binding uses this action's id and category, so both must be final before Build.
        if (_defaultKeybindInfo != null)
        {
            _defaultKeybindInfo.Build(_id, _categoryId);
        }


        return newInputAction;
    }
    
    /// <summary>
    /// Holds a default key plus references to the shared controller map lists that Build edits in
    /// place.
    /// </summary>
    private class DefaultKeybindInfo
    {
        private KeyboardKeyCode _keyboardKeyCode;
        private List<ControllerMap_Editor> _keyboardMaps;
        private List<ControllerMap_Editor> _mouseMaps;
        private List<ControllerMap_Editor> _joystickMaps;
            
        internal DefaultKeybindInfo(KeyboardKeyCode keyCode, List<ControllerMap_Editor> keyboardMaps, List<ControllerMap_Editor> mouseMaps, List<ControllerMap_Editor> joystickMaps)
        {
            _keyboardKeyCode = keyCode;
            _keyboardMaps = keyboardMaps;
            _mouseMaps = mouseMaps;
            _joystickMaps = joystickMaps;
        }

        /// <summary>
        /// Ensures one keyboard map and one mouse map exist for the category. When the linear
        /// search finds none, it adds a map with id category + 10; for category 106 that map gets
        /// id 116. Joystick maps are left as they are.
        /// </summary>
        private void UpdateControllerMaps(int _actionCategoryId)
        {
            bool keyboardController = false;
            bool mouseController = false;

            ControllerMap_Editor lastingMap = null; // Weird hack for fast contains checking but actually return the thing...
            foreach (var keyboardMap in _keyboardMaps)
            {
                lastingMap = keyboardMap;
                if (keyboardMap.categoryId == _actionCategoryId)
                {
                    // Found it
                    keyboardController = true;
                    break;
                }
            }

            if (!keyboardController)
            {
                ControllerMap_Editor newKeyboardMap = new ControllerMap_Editor();

                newKeyboardMap.id = _actionCategoryId+10; // Same as adding a new category
                newKeyboardMap.categoryId = _actionCategoryId;
                _keyboardMaps.Add(newKeyboardMap);
            }

            lastingMap = null;
            foreach (var mouseMap in _mouseMaps)
            {
                lastingMap = mouseMap;
                if (mouseMap.categoryId == _actionCategoryId)
                {
                    // Found it
                    mouseController = true;
                    break;
                }
            }

            if (!mouseController)
            {
                ControllerMap_Editor newMouseMap = new ControllerMap_Editor();
                newMouseMap.id = _actionCategoryId+10; // Same as adding a new category
                newMouseMap.categoryId = _actionCategoryId;
                _mouseMaps.Add(newMouseMap);
            }
        }
        /// <summary>
        /// Calls UpdateControllerMaps with the real category first, then looks for the keyboard map
        /// to bind into. For CAT_FIGHT (3) the search uses category 2 instead, while the element
        /// still records 3. If no keyboard map has the searched category, no binding is added.
        /// </summary>
        internal void Build(int _actionId, int _actionCategoryId)
        {
            UpdateControllerMaps(_actionCategoryId);
            int _realActionCategoryId = _actionCategoryId;
            if (_actionCategoryId == InputInjector.CAT_FIGHT)
            {
                _actionCategoryId--;
            }

            foreach (var keyboardMap in _keyboardMaps)
            {
                if (keyboardMap.categoryId == _actionCategoryId)
                {
                    // Found it.
                    // Add keybinding bruh.
                    // No categoryId control unfort
                    var newAction = new ActionElementMap(_actionId, ControllerElementType.Button, -1);
                    // _realActionCategoryId is written here, not the possibly decremented search
                    // value, so the element keeps the action's own category.
                    ReflectionUtils.SetField(newAction,"_actionCategoryId", _realActionCategoryId);
                    // Because they predefined enumerations and didn't make their presets be reflectable
                    ReflectionUtils.SetField(newAction, "_keyboardKeyCode", _keyboardKeyCode);
                    // Returning here means a key is bound in at most one keyboard map.
                    keyboardMap.actionElementMaps.Add(newAction);
                    return;
                }
            }
        }
        
    }
}
