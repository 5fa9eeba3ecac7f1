using System;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// This is the view for the unlock confirmation. It forwards button presses to the presenter, and
/// the presenter chooses which Display method to show.
/// </summary>
public class UnlockTechTreeNodeDialog : MonoBehaviour, IChainListener, IInitialize
{
    public GameObject unlockCancelButton;

    public UIButton unlockWithUberButton;
    public UIButton unlockWithTierTpButton;

    public GameObject chooseMessage;
    public GameObject oneOptionMessage;
    public GameObject insufficientTokensMessage;

    public UISprite confirmationDialogCubeSprite;

    public UILabel confirmationDialogTierLabel;
    public UILabel confirmationDialogTpCostLabel;
    public UILabel uberButtonTpCostLabel;
    public UILabel tierTechButtonTpCostLabel;

    public UILabel cubeTierLabel;
    public UILabel tierTechPointLabel;

    public UILabel confirmationDialogCubeName;

	[Inject(true)]
    internal TechPointsTradePresenter techPointTradePresenter { private get; set; }

    public void Listen<T>( T message )
    {
        // Only ButtonType messages are handled; every other message is ignored.
        if ( !( message is ButtonType ) )
        {
            return;
        }

        // The generic message is compared as an int because a T cannot be switched on as the enum
        // directly.
        switch ( Convert.ToInt32( message ) )
        {
            case (int)ButtonType.CancelUnlock:
                techPointTradePresenter.CancelUnlockRequest();
                break;
            case (int)ButtonType.UnlockUber:
                techPointTradePresenter.UnlockWithUberTpClicked();
                break;
            case (int)ButtonType.UnlockTier:
                techPointTradePresenter.UnlockWithTierTpClicked();
                break;
            // ButtonType values other than the three unlock actions are ignored.
            default:
                return;
        }
    }
    
    /// <summary>
    /// Registration needs the injected presenter, so it waits until injection has finished.
    /// </summary>
    public void OnDependenciesInjected()
    {
        techPointTradePresenter.SetUnlockNodeDialog(this);
    }

    /// <summary>
    /// Displays all options for unlocking the tech tree node: Unlock, Unlock with uber or tier tech points, or cancel
    /// </summary>
    /// <param name="cubeSpriteName">Name of sprite to show in confirmation dialog</param>
    /// <param name="tier">The level of the tech tree node</param>
    /// <param name="tps">The amount of tech points required to unlock this node</param>
    /// <param name="cubeName">The name of the cube fo the tech tree node</param>
	/// <param name="atlas"> atlas to use for displaying cube image</param>
    public void DisplayAllOptions(string cubeSpriteName, string tier, uint tps, string cubeName, UIAtlas atlas = null)
    {
        HandleOndisplay(cubeSpriteName, tier, tps, cubeName, atlas);

        // Each Display method sets both buttons and all three messages, so nothing carries over
        // from an earlier display.
        unlockWithUberButton.isEnabled = true;
        unlockWithTierTpButton.isEnabled = true;

        chooseMessage.SetActive(true);
        oneOptionMessage.SetActive(false);
        insufficientTokensMessage.SetActive(false);
    }

    /// <summary>
    /// Displays only the option for unlocking the tech tree node with uber tech points, or cancel
    /// </summary>
    /// <param name="cubeSpriteName">Name of sprite to show in confirmation dialog</param>
    /// <param name="tier">The level of the tech tree node</param>
    /// <param name="tps">The amount of tech points required to unlock this node</param>
    /// <param name="cubeName">The name of the cube fo the tech tree node</param>
	/// <param name="atlas"> atlas to use for displaying cube image</param>
	public void DisplayUberPointsOptionOnly(string cubeSpriteName, string tier, uint tps, string cubeName, UIAtlas atlas = null)
    {
        HandleOndisplay(cubeSpriteName, tier, tps, cubeName, atlas);

        unlockWithUberButton.isEnabled = true;
        unlockWithTierTpButton.isEnabled = false;

        chooseMessage.SetActive(false);
        oneOptionMessage.SetActive(true);
        insufficientTokensMessage.SetActive(false);
    }

    /// <summary>
    /// Displays only the option for unlocking the tech tree node with tier points, or cancel
    /// </summary>
    /// <param name="cubeSpriteName">Name of sprite to show in confirmation dialog</param>
    /// <param name="tier">The level of the tech tree node</param>
    /// <param name="tps">The amount of tech points required to unlock this node</param>
    /// <param name="cubeName">The name of the cube fo the tech tree node</param>
	/// <param name="atlas"> atlas to use for displaying cube image</param>
	public void DisplayTierPointsOptionOnly(string cubeSpriteName, string tier, uint tps, string cubeName, UIAtlas atlas = null)
    {
        HandleOndisplay(cubeSpriteName, tier, tps, cubeName, atlas);

        unlockWithUberButton.isEnabled = false;
        unlockWithTierTpButton.isEnabled = true;

        chooseMessage.SetActive(false);
        oneOptionMessage.SetActive(true);
        insufficientTokensMessage.SetActive(false);
    }

    /// <summary>
    /// Displays only the cancel option for unlocking the node
    /// </summary>
    /// <param name="cubeSpriteName">Name of sprite to show in confirmation dialog</param>
    /// <param name="tier">The level of the tech tree node</param>
    /// <param name="tps">The amount of tech points required to unlock this node</param>
    /// <param name="cubeName">The name of the cube fo the tech tree node</param>
	/// <param name="atlas"> atlas to use for displaying cube image</param>
	public void DisplayCancelOptionOnly(string cubeSpriteName, string tier, uint tps, string cubeName, UIAtlas atlas = null)
    {
        // Both unlock buttons are disabled and the insufficient-tokens message is shown. The
        // cancel button is not touched here, so it stays available.
        HandleOndisplay(cubeSpriteName, tier, tps, cubeName, atlas);

        unlockWithUberButton.isEnabled = false;
        unlockWithTierTpButton.isEnabled = false;

        chooseMessage.SetActive(false);
        oneOptionMessage.SetActive(false);
        insufficientTokensMessage.SetActive(true);
    }

    public void Hide()
    {
        // Only deactivates the dialog; the labels keep their last values until the next display.
        gameObject.SetActive(false);
    }
	
    void HandleOndisplay(string cubeSpriteName, string tier, uint tps, string cubeName, UIAtlas atlas = null)
    {
        // The object is activated before its widgets are filled, so even a dialog that was hidden
        // shows current values.
        gameObject.SetActive(true);

        confirmationDialogCubeSprite.spriteName = cubeSpriteName;

        cubeTierLabel.text = tier.ToString();

        confirmationDialogTierLabel.text = tier;
        tierTechPointLabel.text = tier.ToString();

        // The same cost appears on the dialog and on both buttons, whichever of them is enabled.
        confirmationDialogTpCostLabel.text = tps.ToString();
        uberButtonTpCostLabel.text = tps.ToString();
        tierTechButtonTpCostLabel.text = tps.ToString();

        confirmationDialogCubeName.text = cubeName;

        // A null atlas falls back to the base cube atlas, so callers only pass one for sprites
        // kept elsewhere.
        if (atlas == null)
        {
            atlas = CustomClasses.UI.UIAtlasUtility.BaseCubeAtlas;
        }

        confirmationDialogCubeSprite.atlas = atlas;
    }
}
