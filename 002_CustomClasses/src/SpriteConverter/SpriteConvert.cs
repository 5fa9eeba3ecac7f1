using UnityEngine;
using System.Collections.Generic;
using System;

namespace SpriteConverter
{
	static class SpriteConvert
	{
		//SPRITE
		//THIS FUNCTION HELPS TO TRANSFORM UIATLASES SPRITES INTO UNITY SPRITES
		//ALLOW TO USE ALL THE BENEFITS OF UNITY IN UNITY'S IMAGES
		public static Sprite ConvertToUnitySprite(string spriteName, UIAtlas atlas)
		{
			if (_initiated == false)
			{
				_spriteDictionary = new Dictionary<UIAtlas, Dictionary<string, Sprite>>();

				_initiated = true;
			}

			Dictionary<String, Sprite> dictionaryWithConvertedSprites;

			// Converted sprites are cached per atlas and name, so each one is created once and
			// then reused.
			if (_spriteDictionary.TryGetValue(atlas, out dictionaryWithConvertedSprites))
			{
				Sprite convertedSprite;
				if (dictionaryWithConvertedSprites.TryGetValue(spriteName, out convertedSprite))
					return convertedSprite;
			}
			else
				_spriteDictionary.Add(atlas, new Dictionary<string, Sprite>()); //ATLAS HASN'T BEEN ADD YET, ADDING EMPTY DICTIONARY

			//SPRITE CONVERT DOESN'T EXISTS, MAKING IT AND IT TO DICTIONARY

			UISpriteData nguiSprite = atlas.GetSprite(spriteName);
			Texture2D img = atlas.texture as Texture2D;

			//CUT AND ADD TO DICTIONARY TO SAVE ALLOCATION
			Rect spriteArea = new Rect((float)nguiSprite.x, img.height - nguiSprite.height - (float)nguiSprite.y, (float)nguiSprite.width, (float)nguiSprite.height);
			// Vector3.one becomes the normalized pivot (1, 1), which is the sprite's top-right
			// corner.
			Sprite unitySprite = Sprite.Create(img, spriteArea, Vector3.one);
			_spriteDictionary[atlas].Add(spriteName, unitySprite);

			return unitySprite;
		}

		private static Dictionary<UIAtlas, Dictionary<string, Sprite>> _spriteDictionary = new Dictionary<UIAtlas, Dictionary<string, Sprite>>();
		private static bool _initiated = false;
	}
}
