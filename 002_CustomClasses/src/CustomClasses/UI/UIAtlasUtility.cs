/*
 * Two static caches. UIPrefabs loads the event system, earned-display and scoreboard prefabs from
 * the "CustomUI" asset bundle on first access and keeps them. UIAtlasUtility holds the UI and base
 * cube atlases set from outside. It resolves a cube type's atlas by loading a custom atlas once,
 * keyed by name hash, and otherwise returns BaseCubeAtlas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses.UI
{
    public static class UIPrefabs
    {
        private static GameObject _eventSysPrefab;
        private static GameObject _gcPrefab;
        private static GameObject _scoresPrefab;

        public static GameObject eventSystemPrefab
        {
            get
            {
                // The null check also catches a failed or destroyed load, so the bundle is tried
                // again on the next access.
                if (_eventSysPrefab == null)
                {
                    _eventSysPrefab = AssetBundleContainer.GetBundle("CustomUI").Load("EventSystem", typeof(GameObject)) as GameObject;
                }
                return _eventSysPrefab;
            }
        }

        public static GameObject uiGcPrefab
        {
            get
            {
                if (_gcPrefab == null)
                {
                    _gcPrefab = AssetBundleContainer.GetBundle("CustomUI").Load("GC_Earned_Display", typeof(GameObject)) as GameObject;
                }
                return _gcPrefab;
            }
        }

        public static GameObject uiScoreboardPrefab
        {
            get
            {
                if (_scoresPrefab == null)
                {
                    _scoresPrefab = AssetBundleContainer.GetBundle("CustomUI").Load("BattleScoreboard", typeof(GameObject)) as GameObject;
                }
                return _scoresPrefab;
            }
        }
    }

    static class UIAtlasUtility
    {
        /// <summary>
        /// Keys are string hash codes, so two atlas names with the same hash would share one entry.
        /// </summary>
        private static Dictionary<int, UIAtlas> _atlasCache = new Dictionary<int, UIAtlas>();

        internal static UIAtlas UIAtlas { get; private set; }
        internal static UIAtlas BaseCubeAtlas { get; private set; }

        internal static void SetUIAtlas( UIAtlas atlas )
        {
            UIAtlas = atlas;
        }

        internal static void SetBaseAtlas(UIAtlas atlas)
        {
            BaseCubeAtlas = atlas;
        }

        /// <summary>
        /// Example: a cube type with a custom atlas name is loaded on its first call and served
        /// from the cache afterwards. A type without one gets BaseCubeAtlas, which is null until
        /// SetBaseAtlas runs.
        /// </summary>
        internal static UIAtlas ResolveCubeAtlas( CubeTypeData data )
        {
            if ( data.UseCustomUIAtlas() )
            {
                int hash = data.uiAtlasName.GetHashCode();

                UIAtlas result;
                if ( _atlasCache.TryGetValue( hash, out result ) )
                {
                    return result;
                }
                else
                {
                    try
                    {
                        UIAtlas atlas = AssetBundleContainer.LoadGameObject(data.uiAtlasName).GetComponent < UIAtlas>();
                        _atlasCache.Add(hash, atlas);

                        return atlas;
                    }
                    catch (Exception e)
                    {
                        // Nothing is cached when the load throws, so the next call tries again.
                        // This call falls through to BaseCubeAtlas.
                        Utility.Console.LogError(e);
                    }
                }
            }

            return BaseCubeAtlas;
        }
    }
}
