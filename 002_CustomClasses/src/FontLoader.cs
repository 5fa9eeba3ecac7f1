/*
 * On Start, applies the font named by _font, loaded through Fonts.LoadFont, to Text components:
 * either those on every child, including inactive ones, or only those on this object. In the
 * children mode it first runs Start on each other FontLoader below it, then sets its own font on
 * all those texts, so this loader's font is the one that stays.
 */
using UnityEngine;
using UnityEngine.UI;

internal class FontLoader : MonoBehaviour
{
	[SerializeField] private string _font;
	[SerializeField] bool _applyToAllValidChildren = true;

	public void Start()
	{
		var texts = new Text[] { };
		FontLoader[] fontLoaders = null;
		if (_applyToAllValidChildren)
		{
			texts = GetComponentsInChildren<Text>(true);
			fontLoaders = GetComponentsInChildren<FontLoader>(true);
		}
		else
		{
			texts = GetComponents<Text>();
		}

		if (fontLoaders != null && fontLoaders.Length > 0)
		{
			foreach (var fontLoader in fontLoaders)
			{
				if (fontLoader != this)
				{
					fontLoader.Start();
				}
			}
		}

		foreach (var text in texts)
		{
			text.font = Fonts.LoadFont(_font);
		}
	}
}
