using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using CustomClasses.Common;
using System;

namespace CustomClasses.Common
{
    [System.Serializable]
    public class ShapeDefinition
    {
        /// <summary>
        /// The shape's position in the set, from 0 to 9, matching the indexer and ResolveShapeName.
        /// </summary>
        [SerializeField] internal int idOffset;
        [SerializeField] internal bool enabled = true;
        /// <summary>
        /// Negative values mean no mass override.
        /// </summary>
        [SerializeField] internal float massOverride = -1;

        public ShapeDefinition(int idOffset)
        {
        }
    }
    
    /// <summary>
    /// Configuration for a custom armor set.  Attached to a prefab to be loaded in addition to the main mod asset bundle loaded.
    ///
    /// <para>
    /// <b> NOTE:  Armor set prefabs must be listed in the AssetBundle config to be loaded on startup</b>
    /// </para>
    /// <para>
    /// Sets require at least one custom material but may have up to 9 extra materials to be directly accessible.  The main custom material must
    /// be at position 0 in the materials array that is supplied to the renderer component.
    /// </para>
    /// <para>
    /// If the  category id is greater than the original number of total categories in the game it MUST match up to a valid category in the game.  
    /// The id for the category can be found in LocalizeStringBlocksRC.json found at "SwarmCore_Data/LocalizaedStrings/EN/LocalizeStringBlocksRC.json".
    /// For instance the category with name CATEGORY_OBJECT_NAME_STARTER and id 1000000000, is the orange chroma bonus color set.
    /// </para>
    /// <para>
    /// The armor set prefab must contain the following components in order to function properly.
    /// <list type="bullet">
    /// <item>MeshFilter </item> 
    /// A required component for any mesh based item to be loaded into a scene
    /// <item>MeshRenderer </item> 
    /// A required component for any mesh based item to be handled by the rendering pipeline.
    ///  <br> Requires a materials (Unity Material) array with at least one material assigned.  </br>
    ///  <br> The first material must be the main custom material, and must match up to the customMaterial assigned to this asset. </br>
    /// <item>CustomArmorMaterial </item> 
    /// Determines the cube texture to use for each shape (cube, prism, pyramid etc, required).
    ///  <br> Also contains wieldMaterialType and assigned buildMaterial </br>
    /// <item>CustomArmorItem </item> 
    /// Determines the name of the cube and the UI sprite to use. <br>
    /// Also contains the category and sortOrder to be used when sorting cubes.</br>
    /// <item>CustomArmorCube </item> 
    /// Defines the cube data and assigns the loaded custom material to the according cube type. <br>
    /// Also contains the cubeType enum that defines the inventory id and the CubeData<br>
    /// Also determines if it should client reg and server reg, though should never be changed.  Defined in <see cref="CustomArmorItemBase"/>. </br>
    /// </list>
    /// </para>
    /// <para>
    /// Optional Components
    /// <list type="bullet">
    /// <item>ForcedHighlightRenderer </item> 
    /// If this script is attached to the armor prefab it forces all shapes to render in the place of their corresponding "Shared" shape.
    /// </list>
    /// </para>
    /// <para>
    /// <b>Requirements for creating Armor Sets</b>
    /// Armor Set prefabs must maintain the script hierarchy:
    /// <list type="bullet">
    /// <item>CustomArmorSet</item>
    /// <item>MeshFilter</item>
    /// <item>MeshRenderer</item>
    /// <item>ForceHighlightRenderer <i>(must not be disabled, must be last)</i></item>
    /// </list>
    /// </para>
    /// </summary>
    public class CustomArmorSet : MonoBehaviour
    {
        /// <summary>
        /// Name of the shared cube used for spawning this set (i.e. "team_42_cube")
        /// </summary>
        public string cubeName;
        /// <summary>
        /// Name of the sprite in the atlas that the cube will use (i.e. "Icon_Cube_Packed")
        /// </summary>
        public string spriteName;
        /// <summary>
        /// The UIAtlasName (i.e. "UI_Atlas")
        /// </summary>
        public string uiAtlasName;
        /// <summary>
        /// The base cube type used to resolve the base cube id of each shape
        /// </summary>
        public BaseCubeType baseCubeType;
        /// <summary>
        /// Set this to a value greater than 0 to overide clientside displaying
        /// </summary>
        public int meshSetId = 0;
        /// <summary>
        /// Set this greater than 0 to override the baseID
        /// </summary>
        public int baseId = 0;
        /// <summary>
        /// Set this greater than 0 to override the sort order
        /// </summary>
        public int baseSorting = 0;
        
        [Header("Material")]
        public CustomArmorMaterial customMaterial;
        
        /// <summary>
        /// Array containing the shapes for this set.  Changing any of them at runtime will break this set.
        /// Use this for fast iteration and access.
        /// </summary>

        public ShapeDefinition cube = new ShapeDefinition(0);
        public ShapeDefinition prism = new ShapeDefinition(1);
        public ShapeDefinition tetra = new ShapeDefinition(2);
        public ShapeDefinition inner = new ShapeDefinition(3);
        public ShapeDefinition roundPrism = new ShapeDefinition(4);
        public ShapeDefinition roundTetra = new ShapeDefinition(5);
        public ShapeDefinition roundInner = new ShapeDefinition(6);
        public ShapeDefinition wedge = new ShapeDefinition(7);
        public ShapeDefinition pyramidTetra = new ShapeDefinition(8);
        public ShapeDefinition pyramidInner = new ShapeDefinition(9);

        /// <summary>
        /// Shape count, fixed at 10 to match the indexer cases 0 to 9.
        /// </summary>
        public int Length => 10;

        /// <summary>
        /// Index order is cube, prism, tetra, inner, round prism, round tetra, round inner, wedge,
        /// pyramid tetra and pyramid inner. Any other index throws.
        /// </summary>
        public ShapeDefinition this[int i]
        {
            get
            {
                switch (i)
                {
                    case 0: return cube;
                    case 1: return prism;
                    case 2: return tetra;
                    case 3: return inner;
                    case 4: return roundPrism;
                    case 5: return roundTetra;
                    case 6: return roundInner;
                    case 7: return wedge;
                    case 8: return pyramidTetra;
                    case 9: return pyramidInner;
                }
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns "Undefined" for an index outside 0 to 9 instead of throwing.
        /// </summary>
        internal string ResolveShapeName(int idx)
        {
            switch (idx)
            {
                case 0:
                    return "Cube";
                case 1:
                    return "Prism";
                case 2:
                    return "Tetra";
                case 3:
                    return "Inner";
                case 4:
                    return "Round Prism";
                case 5:
                    return "Round Tetra";
                case 6:
                    return "Round Inner";
                case 7:
                    return "Wedge";
                case 8:
                    return "Pyramid Tetra";
                case 9:
                    return "Pyramid Inner";
                default:
                    return "Undefined";
            }
        }

        /// <summary>
        /// Sets face selection and occlusion flags per shape. Flags that are not named keep the
        /// values already in data.
        /// </summary>
        internal void ProcessCubeTypeData(int shapeIdx, ref CubeTypeData data, CustomArmorCube armorCube)
        {
            switch (shapeIdx)
            {
                case 0: // cube
                    //set can rotate to false for the cube so you can't rotate 
                    //around the axis of the cube in designer.
                    data.cubeData.canRotate = false;
                    data.cubeData.selectableFaces.up = true;
                    data.cubeData.selectableFaces.down = true;
                    data.cubeData.selectableFaces.left = true;
                    data.cubeData.selectableFaces.right = true;
                    data.cubeData.selectableFaces.back = true;
                    data.cubeData.selectableFaces.front = true;

                    break;
                case 1: // prism
                case 4: // round prism
                    data.cubeData.selectableFaces.down = true;
                    data.cubeData.selectableFaces.left = true;
                    data.cubeData.selectableFaces.back = true;
                    data.cubeData.selectableFaces.front = true;
                    data.cubeData.occludingFaces.up = false;
                    data.cubeData.occludingFaces.right = false;
                    data.cubeData.occludingFaces.back = false;
                    data.cubeData.occludingFaces.front = false;
                    break;
                case 2: // tetra
                case 5: // round tetra
                case 8: // pyramid tetra
                    data.cubeData.selectableFaces.down = true;
                    data.cubeData.selectableFaces.left = true;
                    data.cubeData.selectableFaces.back = true;
                    data.cubeData.occludingFaces.up = false;
                    // Among the tetra variants only the pyramid tetra keeps its bottom face
                    // occluding.
                    data.cubeData.occludingFaces.down = shapeIdx == 8;
                    data.cubeData.occludingFaces.left = false;
                    data.cubeData.occludingFaces.right = false;
                    data.cubeData.occludingFaces.back = false;
                    data.cubeData.occludingFaces.front = false;
                    break;
                case 3: // inner
                    data.cubeData.selectableFaces.up = true;
                    data.cubeData.selectableFaces.down = true;
                    data.cubeData.selectableFaces.left = true;
                    data.cubeData.selectableFaces.right = true;
                    data.cubeData.selectableFaces.back = true;
                    data.cubeData.selectableFaces.front = true;
                    data.cubeData.occludingFaces.up = false;
                    data.cubeData.occludingFaces.right = false;
                    data.cubeData.occludingFaces.front = false;
                    break;
                case 6: // round inner
                case 9: // pyramid inner
                    data.cubeData.selectableFaces.down = true;
                    data.cubeData.selectableFaces.left = true;
                    data.cubeData.selectableFaces.right = true;
                    data.cubeData.selectableFaces.back = true;
                    data.cubeData.selectableFaces.front = true;
                    data.cubeData.occludingFaces.up = false;
                    data.cubeData.occludingFaces.right = false;
                    data.cubeData.occludingFaces.front = false;
                    break;


                #region  ChristmasWedge
                case 7: // wedge
                    // Only the wedge writes to armorCube, setting its mass to 0.5.
                    armorCube.mass = 0.5f;
                    data.cubeData.selectableFaces.up = false;
                    data.cubeData.selectableFaces.down = true;
                    data.cubeData.selectableFaces.left = true;
                    data.cubeData.selectableFaces.right = true;
                    data.cubeData.selectableFaces.back = false;
                    data.cubeData.selectableFaces.front = false;
                    data.cubeData.occludingFaces.up = false;
                    data.cubeData.occludingFaces.down = false;
                    data.cubeData.occludingFaces.left = false;
                    data.cubeData.occludingFaces.right = false;
                    data.cubeData.occludingFaces.back = false;
                    data.cubeData.occludingFaces.front = false;
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// Every shape maps to one of four base blocks per cube type: the cube alone, then prisms
        /// and the wedge, then tetras, then inners. Example: idx 5, round tetra, gives the same id
        /// as idx 2.
        /// </summary>
        internal uint ResolveBaseCube(int idx, BaseCubeType baseCubeType)
        {
            // The check lets idx 10 through. It then matches no branch, gets logged and falls back
            // to the default prism id. Negative idx takes the same path.
            if (idx > this.Length)
                throw new System.IndexOutOfRangeException();
            switch (baseCubeType)
            {
                case BaseCubeType.HallowT10:
                {
                    if (idx == 0)
                        return 81509462;
                    if (idx == 1 || idx == 4 || idx == 7)
                        return 1309620559;
                    if (idx == 2 || idx == 5 || idx == 8)
                        return 1857534838;
                    if (idx == 3 || idx == 6 || idx == 9)
                        return 2292045362;
                    break;
                }
                case BaseCubeType.TX1:
                {
                    if (idx == 0)
                        return 2234346032;
                    if (idx == 1 || idx == 4 || idx == 7)
                        return 3003461135;
                    if (idx == 2 || idx == 5 || idx == 8)
                        return 1362505337;
                    if (idx == 3 || idx == 6 || idx == 9)
                        return 314459661;
                    break;
                }
                // Glass returns the same ids as TX1.
                case BaseCubeType.Glass:
                {
                    if (idx == 0)
                        return 2234346032;
                    if (idx == 1 || idx == 4 || idx == 7)
                        return 3003461135;
                    if (idx == 2 || idx == 5 || idx == 8)
                        return 1362505337;
                    if (idx == 3 || idx == 6 || idx == 9)
                        return 314459661;
                    break;
                }
                case BaseCubeType.T10:
                case BaseCubeType.RareT3:
                case BaseCubeType.QuarterbackT4:
                case BaseCubeType.WolfT5:
                // Unlisted cube types use the same ids as T10.
                default:
                {
                    if (idx == 0)
                        return 227205318;
                    if (idx == 1 || idx == 4 || idx == 7)
                        return 227917916;
                    if (idx == 2 || idx == 5 || idx == 8)
                        return 1931676396;
                    if (idx == 3 || idx == 6 || idx == 9)
                        return 3559488176;
                    break;
                }
            }

            // Reached only for indexes outside 0 to 9 that pass the check above. It logs and
            // returns the default set's prism id.
            UnityEngine.Debug.LogError("Failed to find BaseCube for idx"+ idx +", type: "+ baseCubeType);
            return 227917916;
        }
    }
}
