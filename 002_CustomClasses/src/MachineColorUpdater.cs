using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints a garage cube in the warning colour while it is placed wrongly (overlapping another), and
/// gives it back its own colours once it is placed rightly again.
/// </summary>
internal sealed class MachineColorUpdater
{
	static readonly Color invalidColour = new Color(1f, 0.2f, 0.2f, 1f);

	readonly Dictionary<GameObject, Color[]> _originalColours = new Dictionary<GameObject, Color[]>();

	public void SetColor(GameObject cube, bool isValid)
	{
		Renderer[] renderers = cube.GetComponentsInChildren<Renderer>();
		Color[] originals;

		if (!isValid)
		{
			if (_originalColours.ContainsKey(cube))
				return;

			originals = new Color[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
			{
				originals[i] = renderers[i].material.color;
				renderers[i].material.color = invalidColour;
			}
			_originalColours.Add(cube, originals);
			return;
		}

		if (!_originalColours.TryGetValue(cube, out originals))
			return;

		for (int i = 0; i < renderers.Length && i < originals.Length; i++)
			renderers[i].material.color = originals[i];
		_originalColours.Remove(cube);
	}
}
