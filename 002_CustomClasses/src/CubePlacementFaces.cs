/*
 * Holds six face flags, all true by default, so ToString of a fresh instance gives "up down left
 * right back front".
 */
using UnityEngine;

internal class CubePlacementFaces
{
	public override string ToString()
	{
		string text = "";
		if (this.up)
		{
			text += "up ";
		}
		if (this.down)
		{
			text += "down ";
		}
		if (this.left)
		{
			text += "left ";
		}
		if (this.right)
		{
			text += "right ";
		}
		if (this.back)
		{
			text += "back ";
		}
		if (this.front)
		{
			text += "front";
		}
		return text;
	}

	internal bool up = true;

	internal bool down = true;

	internal bool left = true;

	internal bool right = true;

	internal bool back = true;

	internal bool front = true;
}
