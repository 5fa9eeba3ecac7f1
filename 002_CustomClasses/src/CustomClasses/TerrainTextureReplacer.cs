/*
 * Swaps the textures of a parent terrain's splat layers at start. Each layer is copied into a new
 * prototype that keeps its texture, normal map, tile offset and tile size. When
 * materialReplacements has an entry for every layer, each copy goes to ApplyTexture. ApplyTexture
 * keeps, clears or replaces the diffuse and normal maps from asset bundles, choosing 2k or 1k
 * textures by quality level. The new prototype array is then written back and the terrain
 * refreshed.
 */
using UnityEngine;

/// <summary>
/// Per-layer choice: NoChange keeps the copied textures, None clears both maps, and the other
/// values load named bundle textures.
/// </summary>
public enum TerrainTextureReplacement {
    NoChange,

    None,

    MarsSand,
    MarsRock,
    MarsPath,
    MarsPathRough,

    CustomSandDunes,
    CustomEarthDirt,
    CustomEarthDirtPath,
    CustomEarthGrass,
    CustomEarthRock,
}

namespace CustomClasses {
    class TerrainTextureReplacer : MonoBehaviour
    {
        public TerrainTextureReplacement[] materialReplacements;

        void Start() {
            // A Terrain on this object or a parent is required, because terrain is used without a
            // null check.
            Terrain terrain = GetComponentInParent<Terrain>();

            TerrainData terrainData = terrain.terrainData;
            int count = terrainData.splatPrototypes.Length;
            int membersCount = materialReplacements.Length;

            // A fresh array of fresh prototypes is built and assigned at the end, instead of the
            // existing entries being edited in place.
            SplatPrototype[] splatPrototype = new SplatPrototype[terrainData.splatPrototypes.Length];
            for (int i = 0; i < count; i++) {
                // Layers past the end of materialReplacements fall back to NoChange.
                TerrainTextureReplacement ms = i < membersCount ? materialReplacements[i] : TerrainTextureReplacement.NoChange;
                SplatPrototype prototype = terrainData.splatPrototypes[i];

                SplatPrototype splatProto = new SplatPrototype();
                splatProto.texture = prototype.texture;
                splatProto.normalMap = prototype.normalMap;
                splatProto.tileOffset = prototype.tileOffset;
                splatProto.tileSize = prototype.tileSize;
                splatPrototype[i] = splatProto;

                // Replacements apply only when the array covers every layer. E.g. with 4 layers
                // and 3 entries, none is applied and all 4 layers keep their copied textures. With
                // 5 entries, the first 4 are applied and the last is ignored.
                if (membersCount >= count) {
                    ApplyTexture(splatProto, ms);

                    Log(string.Format("[{0}] Applied replacement {1} as {2} (id {3})", GetType().Name, i, ms, (int)ms));
                }
            }

            // Writing the array back, refreshing the prototypes and flushing make the terrain use
            // the new layers.
            terrainData.splatPrototypes = splatPrototype;
            terrainData.RefreshPrototypes();
            terrain.terrainData = terrainData;
            terrain.Flush();
        }

        private void ApplyTexture(SplatPrototype proto, TerrainTextureReplacement replacement) {
            Texture2D newDiffuse = null;
            Texture2D newNormal = null;
            // Both maps are overwritten after the switch, so a texture that fails to load or is
            // not a Texture2D leaves that map null.
            switch (replacement) {
                // Vanilla implementation
                case TerrainTextureReplacement.NoChange:
                    // Returning early leaves the textures copied from the original layer in place.
                    return;

                // NONE, clean ground
                default:
                // Any value not listed also lands here and clears both maps.
                case TerrainTextureReplacement.None:
                    break;

                // RC 1.5 MARS
                case TerrainTextureReplacement.MarsSand:
                    newDiffuse = AssetBundleContainer.LoadTexture("Terrain_Sand_Pattern_d2", "RC_Terrain_Mars_01") as Texture2D;
                    newNormal = AssetBundleContainer.LoadTexture("Terrain_Sand_bumpmap", "RC_Terrain_Mars_01") as Texture2D;
                    break;

                case TerrainTextureReplacement.MarsRock:
                    newDiffuse = AssetBundleContainer.LoadTexture("D01_BEF_rock_tex02", "RC_Terrain_Mars_01") as Texture2D;
                    // The normal map for this case comes from a different bundle than the diffuse
                    // texture.
                    newNormal = AssetBundleContainer.LoadTexture("D01_BEF_rock_tex01_Nm", "RockPillar1") as Texture2D;
                    break;

                case TerrainTextureReplacement.MarsPath:
                    newDiffuse = AssetBundleContainer.LoadTexture("Terrain_Path_d", "RC_Terrain_Mars_01") as Texture2D;
                    newNormal = AssetBundleContainer.LoadTexture("Terrain_Path_n", "RC_Terrain_Mars_01") as Texture2D;
                    break;

                case TerrainTextureReplacement.MarsPathRough:
                    newDiffuse = AssetBundleContainer.LoadTexture("H1_Path_Dif_S", "RC_Terrain_Mars_01") as Texture2D;
                    newNormal = AssetBundleContainer.LoadTexture("H1_Path_Nrm_S", "RC_Terrain_Mars_01") as Texture2D;
                    break;

                // CUSTOM MAPS

                case TerrainTextureReplacement.CustomSandDunes:
                    // Sand dunes use the 2k set from quality level 4 up; e.g. level 3 loads the 1k
                    // textures.
                    if (QualitySettingsUtility.qualityLevel >= 4) {
                        newDiffuse = AssetBundleContainer.LoadTexture("SandDunes01_2K_Color", "SandDunes01_2k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("SandDunes01_2K_Normal", "SandDunes01_2k") as Texture2D;
                    }
                    else {
                        newDiffuse = AssetBundleContainer.LoadTexture("SandDunes01_1K_Color", "SandDunes01_1k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("SandDunes01_1K_Normal", "SandDunes01_1k") as Texture2D;
                    }
                    break;

                case TerrainTextureReplacement.CustomEarthDirt:
                    // Earth dirt switches to 2k at level 3, one step lower than sand dunes, grass
                    // and rock.
                    if (QualitySettingsUtility.qualityLevel >= 3) {
                        newDiffuse = AssetBundleContainer.LoadTexture("EDirt_01_DIFF_2k", "EDirt_01_2k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("EDirt_01_NORM_2k", "EDirt_01_2k") as Texture2D;
                    }
                    else {
                        newDiffuse = AssetBundleContainer.LoadTexture("EDirt_01_DIFF_1k", "EDirt_01_1k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("EDirt_01_NORM_1k", "EDirt_01_1k") as Texture2D;
                    }
                    break;

                case TerrainTextureReplacement.CustomEarthDirtPath:
                    // Uses the same threshold of 3 as plain dirt.
                    if (QualitySettingsUtility.qualityLevel >= 3) {
                        newDiffuse = AssetBundleContainer.LoadTexture("EDirt_02_DIFF_2k", "EDirt_02_2k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("EDirt_02_NORM_2k", "EDirt_02_2k") as Texture2D;
                    }
                    else {
                        newDiffuse = AssetBundleContainer.LoadTexture("EDirt_02_DIFF_1k", "EDirt_02_1k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("EDirt_02_NORM_1k", "EDirt_02_1k") as Texture2D;
                    }
                    break;

                case TerrainTextureReplacement.CustomEarthGrass:
                    // Grass, and rock below it, need level 4 for the 2k set.
                    if (QualitySettingsUtility.qualityLevel >= 4) {
                        newDiffuse = AssetBundleContainer.LoadTexture("EGrass_01_DIFF_2k", "EGrass_01_2k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("EGrass_01_NORM_2k", "EGrass_01_2k") as Texture2D;
                    }
                    else {
                        newDiffuse = AssetBundleContainer.LoadTexture("EGrass_01_DIFF_1k", "EGrass_01_1k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("EGrass_01_NORM_1k", "EGrass_01_1k") as Texture2D;
                    }
                    break;

                case TerrainTextureReplacement.CustomEarthRock:
                    if (QualitySettingsUtility.qualityLevel >= 4) {
                        newDiffuse = AssetBundleContainer.LoadTexture("ERock_01_DIFF_2k", "ERock_01_2k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("ERock_01_NORM_2k", "ERock_01_2k") as Texture2D;
                    }
                    else {
                        newDiffuse = AssetBundleContainer.LoadTexture("ERock_01_DIFF_1k", "ERock_01_1k") as Texture2D;
                        newNormal = AssetBundleContainer.LoadTexture("ERock_01_NORM_1k", "ERock_01_1k") as Texture2D;
                    }
                    break;
            }

            proto.texture = newDiffuse;
            proto.normalMap = newNormal;
        }

        void Log(object txt) {
        }
    }
}
