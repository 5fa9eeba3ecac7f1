/*
 * On injection, hands the level's minimap world bounds and texture to the injected
 * MinimapPresenter.
 */
using System;
using UnityEngine;

public class MinimapLevelDataFromBundle : MonoBehaviour, Svelto.IoC.IInitialize
{
	public Transform bottomRight;
	public Transform topLeft;
	public string minimapTextureName;
	[Header("Leave blank if minimapTextureName is the same")]
	public string minimapTextureBundle;

	[Svelto.IoC.Inject(true)]
	internal MinimapPresenter presenter { private get; set; }

	public void OnDependenciesInjected()
	{
		// Any failed Require or load is logged as one wrapped exception, and the remaining steps
		// are skipped. A failure after SetWorldBounds therefore leaves the bounds set but no
		// texture.
		try
		{
			DesignByContract.Check.Require(bottomRight != null, "Map's bottomRight position not setup");
			DesignByContract.Check.Require(topLeft != null, "Map's topLeft position not setup");

			presenter.SetWorldBounds(bottomRight.position, topLeft.position);

			DesignByContract.Check.Require(minimapTextureName != null, "Map's minimapTextureName is null");
			DesignByContract.Check.Require(!string.IsNullOrEmpty(minimapTextureName), "Map's minimapTextureName is empty");

			var minimapTexture = AssetBundleContainer.LoadTexture(minimapTextureName, minimapTextureBundle);

			DesignByContract.Check.Require(minimapTexture != null, "Map minimapTexture returned null");
			presenter.SetMinimapTexture(minimapTexture);
		}
		catch (Exception ex)
		{
			Utility.Console.LogError(new Exception("Failed to load minimap texture from assetbundle. ", ex));
		}
	}
}
