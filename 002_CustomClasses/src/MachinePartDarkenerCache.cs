using UnityEngine;
using System.Collections.Generic;
using MachineMaterialDictionary = System.Collections.Generic.Dictionary<UnityEngine.Material, UnityEngine.Material>;

#pragma warning disable CS0649

internal static class MachinePartDarkenerCache
{
	/// <summary>
	/// Takes the quality <see langword="int"/> that can be found at:
	/// <see cref="QualitySettings.GetQualityLevel"/> and adjusts the compression based on that,
	/// thus the lower the value, the fewer states there will be of darkened materials.
	/// </summary>
	/// <param name="qualityLevel"></param>
	internal static void SetQualityLevel( int qualityLevel )
	{
		// Quality levels outside 0 to 5 leave the range as it was, 5 by default.
		switch ( qualityLevel )
		{
			case (0): //Fastest
				_compressionRange = GetTargetStatesCount( 8 ); //8 states
				break;
			case (1): //Fast
				_compressionRange = GetTargetStatesCount( 16 ); //16 states
				break;
			case (2):
			case (3):
				_compressionRange = GetTargetStatesCount( 24 ); //24 states
				break;
			case (4):
			case (5):
				_compressionRange = GetTargetStatesCount( 32 ); //32 states
				break;
		}
	}

	/// <summary>
	/// Rounds the result of 204 / <paramref name="stateCount"/>
	/// </summary>
	/// <param name="stateCount">the amount of states the machine will be capped at</param>
	/// <returns></returns>
	private static float GetTargetStatesCount( int stateCount )
	{
		// For example, 8 states gives round(25.5) = 26, so keys from 0 to 8 cover health 0 to
		// about 1.02 before the clamp.
		return Mathf.Round( 204f / stateCount );
	}

	internal static readonly string HealthProperty = "_Health";

	/// <summary>
	/// Maps a compressed health byte to a map from each original material to its darkened copy.
	/// </summary>
	private static Dictionary<byte, MachineMaterialDictionary> _Cache = new Dictionary<byte, MachineMaterialDictionary>();
	private static System.Collections.Generic.HashSet<Material> _IgnoredMaterials = new System.Collections.Generic.HashSet<Material>();
	private static float _compressionRange = 5f;

	/// <summary>
	/// Destroys every darkened copy the cache made. The originals are not in the values, apart from
	/// any put there via the "(Instance)" path, which skips the cache.
	/// </summary>
	public static void CleanUp()
	{
		if ( _Cache.Count > 0 || _IgnoredMaterials.Count > 0 )
		{
			Log( "MachinePartDarkenerCache.CleanUp" );
			if ( CustomClasses.ModerationData.IsDev )
				Log( $"  Cached States Count: {_Cache.Count}" );
			int i = 0;
			foreach ( var dic in _Cache.Values )
			{
				i += dic.Count;
				foreach ( var m in dic )
				{
					Object.Destroy( m.Value );
				}
			}
			if ( CustomClasses.ModerationData.IsDev )
			{
				Log( $"  Total Materials Cleaned up: { i }" );
				Log( $"  Ignored Materials Count: {_IgnoredMaterials.Count}" );
			}

			_Cache.Clear();
			_IgnoredMaterials.Clear();
		}
	}

	private static void Log( string t )
	{
		Utility.Console.Log( t );
	}
	public static void AddIgnoredMaterial( Material mat )
	{
		_IgnoredMaterials.Add( mat );
	}

	/// <summary>
	/// Returns false when the material must not be darkened, and newMat is then null. Otherwise
	/// newMat is the material to use.
	/// </summary>
	public static bool ProcessMaterial( byte key, Material originalMat, out Material newMat, float? rawKey = null )
	{
		newMat = null;

		if ( _IgnoredMaterials.Contains( originalMat ) )
		{
			return false;
		}

		// The name checks ignore case.
		if ( originalMat.name.ToLower().StartsWith( "cray" ) )
		{
			return false;
		}

		if ( originalMat.name.ToLower().Contains( "nodarken" ) )
		{
			return false;
		}

		if ( !originalMat.HasProperty( HealthProperty ) )
		{
			return false;
		}

		// The clamp keeps health at 0.01 or above, so a key of 0 never gives fully zero health.
		float value = Mathf.Clamp( DecompressFloat( key ), 0.01f, 1f );

		//special mutated instances will always have a name that ends in that string,
		//we just update those material values without caching.
		if ( originalMat.name.EndsWith( "(Instance)" ) )
		{
			newMat = originalMat;
			if ( rawKey == null )
			{
				newMat.SetFloat( "_Health", value );
			}
			else
			{
				newMat.SetFloat( "_Health", (float)rawKey );
			}
			return true;
		}

		// Full health uses the original material and writes 1, which keeps unhurt parts off the
		// cache.
		if ( value == 1 )
		{
			newMat = originalMat;
			newMat.SetFloat( "_Health", 1 );
			return true;
		}

		// Copies are made lazily per key and material, so the number of copies grows with the
		// distinct keys times the distinct materials seen.
		if ( _Cache.TryGetValue( key, out MachineMaterialDictionary states ) )
		{
			if ( states.TryGetValue( originalMat, out newMat ) )
			{
				return true;
			}
			else
			{
				newMat = Internal_CreateState( key, originalMat );
				states.Add( originalMat, newMat );
				return true;
			}
		}
		else
		{
			states = new MachineMaterialDictionary();
			newMat = Internal_CreateState( key, originalMat );
			states.Add( originalMat, newMat );
			_Cache.Add( key, states );
			return true;
		}
	}

	private static Material Internal_CreateState( byte compressedFloat, Material mat )
	{
		float value = Mathf.Clamp( DecompressFloat( compressedFloat ), 0.01f, 1f );
		Material newMat = new Material( mat );
		newMat.SetFloat( "_Health", value );
		return newMat;
	}

	/// <summary>
	/// Depends on the current _compressionRange, so keys made before a quality change decode to
	/// different values afterwards.
	/// </summary>
	internal static byte CompressFloat( float data ) { return (byte)Mathf.Round( ( data * 255f ) / _compressionRange ); }
	/// <summary>
	/// Example: range 26, byte 5 gives 5 * 26 / 255 ≈ 0.51.
	/// </summary>
	internal static float DecompressFloat( byte data ) { return data * _compressionRange / 255f; }
}
