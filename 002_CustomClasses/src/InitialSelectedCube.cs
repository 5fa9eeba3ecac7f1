using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Set a selected cubeID so if the selectionqueue is empty the build cube button still works
/// </summary>
public sealed class InitialSelectedCube:MonoBehaviour,IInitialize
{   
    /// <summary>
    /// Static, so it is shared by every instance and only the first injection sets the default.
    /// </summary>
    static bool _initialised;

    [Inject(true)] public ICubeHolder selectedCube                   { private get; set; }

    public void OnDependenciesInjected()
    {
        if(_initialised == false)
        {
            selectedCube.selectedCubeID = new CubeTypeID(2295832800);
            _initialised = true;
        }
        else
        {
            // Writes the fixed id and then the previous one back, so the final selection is
            // unchanged.
            CubeTypeID __cubeTypeId = selectedCube.selectedCubeID;
            selectedCube.selectedCubeID = (CubeTypeID) 2295832800;
            selectedCube.selectedCubeID = __cubeTypeId;
        }
    }
}
