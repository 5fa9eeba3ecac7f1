using System;

/// <summary>
/// The cube type the player holds in the garage editor and its rotation. Every selection is
/// announced, also one of the cube already held.
/// </summary>
internal sealed class CubeHolder : ICubeHolder
{
    CubeTypeID _selectedCubeID;

    public event Action<CubeTypeID> OnCubeSelectedChanged = delegate { };

    public CubeTypeID selectedCubeID
    {
        get { return _selectedCubeID; }
        set
        {
            _selectedCubeID = value;
            OnCubeSelectedChanged(value);
        }
    }

    public int currentRotation { get; set; }
}
