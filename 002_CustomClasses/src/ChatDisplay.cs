/*
 * Adapts the chat widget to the GUI screen interface. Show opens and selects the widget only when
 * chat is enabled, and Hide deselects it. Both notify OnChatOpenStatus subscribers and log any
 * exception a subscriber throws, so the screen change still completes. chatWidget must be assigned
 * before Show, Hide or IsActive is called.
 */
using System;
using Framework.ES;
using UnityEngine;

internal sealed class ChatDisplay : IComponent, IGUIDisplay
{
	internal event Action<bool> OnChatOpenStatus;

	internal HUDChatWidget chatWidget { private get; set; }

	public GuiScreens screenType
	{
		get
		{
			return GuiScreens.Chat;
		}
	}

	public TopBarStyle topBarStyle
	{
		get
		{
			return TopBarStyle.TimerHidden;
		}
	}

	public ShortCutMode shortCutMode
	{
		get
		{
			return ShortCutMode.OnlyEsc;
		}
	}

	public bool isScreenBlurred
	{
		get
		{
			return false;
		}
	}

	public GUIShowResult Show()
	{
		if (this.chatWidget.IsChatEnabled())
		{
			this.chatWidget.SetActive(true);
			this.chatWidget.SetSelected(true);
			try
			{
				if (this.OnChatOpenStatus != null)
				{
					this.OnChatOpenStatus(true);
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
			return GUIShowResult.Showed;
		}
		return GUIShowResult.NotShowed;
	}

	public bool Hide()
	{
		try
		{
			if (this.OnChatOpenStatus != null)
			{
				this.OnChatOpenStatus(false);
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		this.chatWidget.SetSelected(false);
		// Always reports false, and the widget stays active after Hide; only its selection is
		// cleared.
		return false;
	}

	public bool IsActive()
	{
		return this.chatWidget.IsSelected();
	}
}
