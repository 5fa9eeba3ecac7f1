/*
 * Swaps the beam material's main texture for a custom one and restores it from the stored
 * original. Recolour notifications do nothing unless a subclass overrides them.
 */
using UnityEngine;

#pragma warning disable CS0649

public abstract class BeamGfxBase : MonoBehaviour, INotifyMachineRecoloured
{
	protected Material _smokeMaterial;
	protected Material _beamMaterial;
	protected Texture _beamOriginalTex;

	public void SetCustomBeamTexture(Texture tex)
	{
		_beamMaterial.mainTexture = tex;
	}

	public void ResetBeamTexture()
	{
		_beamMaterial.mainTexture = _beamOriginalTex;
	}

	public virtual void OnMachineRecoloured(bool isEnemy, int colourTeamId)
	{ }
}
