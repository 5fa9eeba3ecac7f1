/*
 * Data-only component holding a custom cube's ID, CubeTypeData, sort order, atlas name and
 * weapon-effect settings.
 */
using UnityEngine;

public class CustomCube : MonoBehaviour
{
    public int ID;
    public CubeTypeData cubeData;
    public int sorting = 0;
    public string uiAtlasName = "";
    public int weaponCopyEffectsFrom = -1;
    public int weaponCopyEffectsType = 1;
}
