/*
 * Tints the robot shop bay material, recording its original main and reflection colours once in
 * static fields so that a null argument, or RevertToDefault, restores them.
 */
namespace CustomClasses.Roboshop;

using UnityEngine;
using Utility;

internal class RobotShopBayColourifier
{
	static Color _originalMainCol;
	static Color _originalReflCol;
	static bool _originalsInitiated;

	public void Recolour(Color? mainColor, Color? reflectionColor)
	{
		try
		{
			var mat = AssetBundleContainer.LoadMaterial("RobotShop_Blue 1", "RobotShopPrefab");
			// Capturing only on the first call, before any tint, keeps a tinted colour from being
			// stored as the original.
			if (!_originalsInitiated)
			{
				_originalMainCol = mat.GetColor("_Color");
				_originalReflCol = mat.GetColor("_ReflectColor");
				_originalsInitiated = true;
			}

			if (mainColor != null)
			{
				mat.SetColor("_Color", mainColor.Value);
			}
			else
			{
				mat.SetColor("_Color", _originalMainCol);
			}

			if (reflectionColor != null)
			{
				mat.SetColor("_ReflectColor",reflectionColor.Value);
			}
			else
			{
				mat.SetColor("_ReflectColor", _originalReflCol);
			}
		}
		catch (System.Exception e)
		{
			Console.LogError(e);
		}
	}

	public void RevertToDefault()
	{
		// Before any Recolour call there are no originals to restore.
		if (!_originalsInitiated)
		{
			return;
		}
		Recolour(_originalMainCol, _originalReflCol);
	}
}
