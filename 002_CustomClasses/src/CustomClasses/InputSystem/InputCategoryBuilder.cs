/*
 * Builds a Rewired action category and its matching map category from one set of values, writing
 * each object's private fields by reflection. Build and BuildMap read the same id, name, label and
 * assignable flag, so calling both on one builder yields objects that agree.
 */
using CustomClasses.Utils;
using Rewired;

namespace CustomClasses.InputSystem;

internal class InputCategoryBuilder
{
    private int _id;
    private string _name;
    private string _descriptiveName; // Displayed in Settings Menu

    private bool _userAssignable;

    internal InputCategoryBuilder(int id, string name, string descriptiveName, bool isNew)
    {
        _id = id;
        _name = name;
        _descriptiveName = descriptiveName;

        _userAssignable = true;
    }
    
    /// <summary>
    /// Chainable; affects both objects built afterward.
    /// </summary>
    internal InputCategoryBuilder SetUserAssignable(bool userAssignable)
    {
        _userAssignable = userAssignable;
        return this;
    }

    internal InputCategory Build()
    {
        var newInputCategory = new InputCategory();

        ReflectionUtils.SetField(newInputCategory, "_id", _id);
        ReflectionUtils.SetField(newInputCategory, "_name", _name);
        ReflectionUtils.SetField(newInputCategory, "_descriptiveName", _descriptiveName);
        ReflectionUtils.SetField(newInputCategory, "_userAssignable", _userAssignable);
        return newInputCategory;
    }


    /// <summary>
    /// Writes the same field names as Build, so the map category's id matches the action
    /// category's.
    /// </summary>
    internal InputMapCategory BuildMap()
    {
        var newInputMapCategory = new InputMapCategory();
        ReflectionUtils.SetField(newInputMapCategory, "_id", _id); 
        ReflectionUtils.SetField(newInputMapCategory, "_name", _name);
        ReflectionUtils.SetField(newInputMapCategory, "_descriptiveName", _descriptiveName);
        ReflectionUtils.SetField(newInputMapCategory, "_userAssignable", _userAssignable);
        return newInputMapCategory;
    }
}
