using System;

/// <summary>
/// The cube type the player holds in the garage editor and its rotation. Every selection is
/// announced, also one of the cube already held. The held type outlives the scene: InitialSelectedCube
/// sets the first one once a run and, on the next mothership, writes the held one back.
/// </summary>
internal sealed class CubeHolder : ICubeHolder
{
    static CubeTypeID _selectedCubeID;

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
