/*
 * Screen descriptor for the social GUI with fixed settings: full-screen top bar, no shortcut
 * switching and a blurred background. Show and Hide forward to the Social component that stored
 * itself in the social field, and Show also raises OnShowSocial.
 */
using System;

internal sealed class SocialDisplay : Framework.ES.IComponent, IGUIDisplay
{
	public event Action OnShowSocial = () => { };
	public Social social;

	public GuiScreens screenType
	{
		get { return GuiScreens.Social; }
	}

	public TopBarStyle topBarStyle
	{
		get { return TopBarStyle.FullScreenInterface; }
	}

	public ShortCutMode shortCutMode
	{
		get { return ShortCutMode.OnlyGUINoSwitching; }
	}

	public bool isScreenBlurred
	{
		get { return true; }
	}

	/// <summary>
	/// Show Social screen
	/// </summary>
	public GUIShowResult Show()
	{
		this.social.Show();

		OnShowSocial();

		return GUIShowResult.Showed;
	}

	/// <summary>
	/// Hide Social screen
	/// </summary>
	public bool Hide()
	{
		this.social.Hide();

		return true;
	}

	public bool IsActive()
	{
		if (this.social == null)
		{
			return false;
		}

		return this.social.IsActive();
	}
}
