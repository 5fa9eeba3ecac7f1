/*
 * Loads fonts from asset bundles, using the name as both bundle name and asset name. It caches the
 * first result per name, including a null one.
 */
using System.Collections.Generic;
using UnityEngine;

internal static class Fonts
{
	public static Font LoadFont(string name)
	{
		Font result;
		if (Fonts._cache.TryGetValue(name, out result))
		{
			return result;
		}
		Font font = AssetBundleContainer.GetBundle(name).Load(name, typeof(Font)) as Font;
		Fonts._cache.Add(name, font);
		return font;
	}

	private static Dictionary<string, Font> _cache = new Dictionary<string, Font>();
}
