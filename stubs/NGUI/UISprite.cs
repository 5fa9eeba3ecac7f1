// Stand-in for NGUI's UISprite: atlas, sprite name, fill amount and border are held; nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;
	public Vector4 border;
}
