// Stand-in for NGUI's UIAtlas: the atlas texture and its named sprite rectangles.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public Texture texture;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	// A blank atlas (its art is missing: no sprites) holds a blank sprite of any name, on a blank texture.
	public UISpriteData GetSprite(string name)
	{
		if (spriteList.Count > 0)
			return spriteList.Find(s => s.name == name);
		texture = texture ?? new Texture2D(2, 2);
		return new UISpriteData { name = name };
	}
}
