// Stand-in for NGUI's UILabel: text, font size and overflow mode are held; no text is rendered.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight
	}

	public string text = "";
	public int fontSize = 16;
	public Overflow overflowMethod = Overflow.ShrinkContent;

	// One font-size row per line of text.
	public Vector2 printedSize
	{
		get { return new Vector2(width, string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length * fontSize); }
	}
}
