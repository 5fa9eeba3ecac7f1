// Stand-in for NGUI's UITexture: the texture is held; nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
