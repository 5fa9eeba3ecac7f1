using UnityEngine;

namespace SpriteConverter
{
	/// <summary>
	/// Lets a sprite name be converted straight from the string: "Icon".ConvertToUnitySprite(atlas).
	/// </summary>
	static class SpriteNameExtensions
	{
		public static Sprite ConvertToUnitySprite(this string spriteName, UIAtlas atlas)
		{
			return SpriteConvert.ConvertToUnitySprite(spriteName, atlas);
		}
	}
}
