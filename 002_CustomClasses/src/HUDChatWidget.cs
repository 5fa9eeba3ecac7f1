/*
 * Runs the HUD chat box. Screen changes show, hide and reposition the panel, and keyboard
 * shortcuts pick a channel toggle. The edit area fades between faded and full alpha. Other callers
 * only record queued state: a toggle change, the enabled channels, a hide request and prefill
 * text. Update applies that state each frame, repaints the cached log and steps the fade.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using Svelto.IoC;

public sealed class HUDChatWidget : ChatWidget
{
	private static readonly string EntryPrompt = " [ENTER] to type";

	/// <summary>
	/// Values double as indices into toggles, so the list must follow this order, with Friend1 to
	/// Friend3 consecutive.
	/// </summary>
	public enum ChatType
	{
		Global,
		Platoon,
		Friend1,
		Friend2,
		Friend3
	};
	
	[Inject(true)]
	internal InputController inputController { private get; set; }

	[Inject(true)]
	internal GUIInputController guiInputController { private get; set; }

	[Inject(true)]
	internal ChatDisplay display { private get; set; }

	public UISprite editTextBackground;
	public UISprite cursorSprite;
	public List<UIToggle> toggles;

	public float panelYBattleCountDown = 30f;
	public float panelYMothership = 60f;

	public Color disabledColor = Color.black;
	public Color chatAvailableColor = Color.gray;

	/// <summary>
	/// Copied into the message age limit at injection, so a later change reaches only widgets
	/// injected afterwards.
	/// </summary>
	internal static float MessageDuration = 12.5f;

	/// <summary>
	/// Last log given to PaintChatLog; OnEnable and every panel-enabled Update repaint from it.
	/// </summary>
	private ChatLog _cachedChatLog = new ChatLog();

	public System.Action<ChatType> OnTogglePressed = (ChatType a) => { };

	const float EDIT_FADED_OUT_ALPHA = 0.4f;
	const float EDIT_ALPHA_FADE_TIME = 0.5f;
	/// <summary>
	/// Target alpha for tab text, edit background and cursor; _currEditAlpha moves toward it in
	/// UpdateEditAlpha.
	/// </summary>
	float _goalEditAlpha;
	float _currEditAlpha;

	/// <summary>
	/// Set by FocusToSendMessageTo and placed in the edit box on the next SetEditVisible(true); any
	/// SetEditVisible call clears it, including a hide.
	/// </summary>
	string _queuedText = string.Empty;

	public override void OnDependenciesInjected()
	{
		base.OnDependenciesInjected();
		if (controller != null)
			controller.RegisterWidget(this);

        this.display.chatWidget = this;
        this.guiInputController.OnScreenStateChange += SetVisibility;
		this.controller.OnCycleChanged += StopFlash;
		this.controller.OnNewMessage += StartFlash;

		// Raising the flag below makes the first qualifying Update push the initial all-off
		// channel state onto the toggles.
		_maxMessageAge = MessageDuration;

		_updateEnabledQueue = true;
	}

	private void Start()
	{
	    editText.value = EntryPrompt;

	    editText.label.alpha = EDIT_FADED_OUT_ALPHA;
	    tabText.alpha = EDIT_FADED_OUT_ALPHA;
	    editTextBackground.alpha = EDIT_FADED_OUT_ALPHA;
		cursorSprite.alpha = EDIT_FADED_OUT_ALPHA;
	}

	void OnEnable ()
	{
		PaintChatLog(_cachedChatLog);

		// Copying the goal and forcing an update snaps the sprites to their target instead of
		// fading after a re-enable.
		_currEditAlpha = _goalEditAlpha;
		UpdateEditAlpha(true);
	}

	/// <summary>
	/// Battle countdown selects chat in multiline mode at panelYBattleCountDown. No screen gives
	/// single-line mode; only the mothership moves the panel, to panelYMothership. The Chat screen
	/// leaves everything as is, and any other screen disables the panel.
	/// </summary>
	private void SetVisibility()
	{
		if (guiInputController.GetActiveScreen() == GuiScreens.BattleCountdown)
		{
			SetActive(true);
			EnableMultilineMode(true);
            this.SetSelected(true);

			Vector3 pos = panel.transform.localPosition;
			pos.y = panelYBattleCountDown;
			panel.transform.localPosition = pos;
		}
		else if (guiInputController.GetActiveScreen() == GuiScreens.None)
		{
			SetActive(true);
			EnableMultilineMode(false);

            if (WorldSwitching.isMothership)
            {
                Vector3 pos = panel.transform.localPosition;
                pos.y = panelYMothership;
                panel.transform.localPosition = pos;
            }
		}
		else if (guiInputController.GetActiveScreen() != GuiScreens.Chat)
		{
			SetActive(false);
		}
	}

	internal void SetChatInputEnabled(bool enabled)
	{
		_chatInputEnabled = enabled;
	}

	internal bool IsSelected()
	{
		return _chatSelected;
	}

	/// <summary>
	/// Deselecting only queues a hide, which Update carries out later.
	/// </summary>
	internal void SetSelected(bool selected)
	{
		OnSelected(selected);
		_chatSelected = selected;
	}

	protected override bool IsEditVisible()
	{
		return _chatSelected;
	}

	public void SetActive(bool active)
	{
		panel.enabled = active;
	}

	internal void EnableMultilineMode(bool enabled)
	{
	    this._multilineMode = enabled;
	}

	internal override int PaintChatLog(ChatLog chatLog)
	{
		int numberOfMessages = base.PaintChatLog(chatLog);
	    this._cachedChatLog = chatLog;

		// Hides the server text background whenever the base paint reports zero messages.
		serverTextBackground.alpha = numberOfMessages <= 0 ? 0.0f : 1.0f;

	    return numberOfMessages;
	}

	protected override void Update()
	{
		// Shortcuts are read only with the panel enabled and chat input on. The else-if chain
		// accepts at most one per frame, and each opens the Chat screen if chat is not already
		// selected.
		if (panel.enabled && _chatInputEnabled)
		{
			if (InputRemapper.Instance.GetButtonUp("GlobalChatShortcut"))
			{
				this.toggles[(int)ChatType.Global].value = true;
				this.OnTogglePressed(ChatType.Global);
				if (!_chatSelected)
				{
					this.guiInputController.ChangeScreenState(GuiScreens.Chat);
				}
			}

			else if (InputRemapper.Instance.GetButtonUp("ClanChatShortcut"))
			{
			}
			else if (InputRemapper.Instance.GetButtonUp("PlatoonChatShortcut"))
			{
				if (toggles[(int)ChatType.Platoon].collider.enabled && _isInPlatoon)
				{
					this.toggles[(int)ChatType.Platoon].value = true;
					this.OnTogglePressed(ChatType.Platoon);
					if (!_chatSelected)
					{
						this.guiInputController.ChangeScreenState(GuiScreens.Chat);
					}
				}
			}
			else if (InputRemapper.Instance.GetButtonUp("Friend1ChatShortcut"))
			{
				// Friend N needs at least N rooms, e.g. Friend2 is refused when
				// numberFriendChatRooms is 1.
				if (toggles[(int)ChatType.Friend1].collider.enabled && this.controller.numberFriendChatRooms >= 1)
				{
					this.toggles[(int)ChatType.Friend1].value = true;
					this.OnTogglePressed(ChatType.Friend1);
					if (!_chatSelected)
					{
						this.guiInputController.ChangeScreenState(GuiScreens.Chat);
					}
				}
			}
			else if (InputRemapper.Instance.GetButtonUp("Friend2ChatShortcut"))
			{
				if (toggles[(int)ChatType.Friend2].collider.enabled && this.controller.numberFriendChatRooms >= 2)
				{
					this.toggles[(int)ChatType.Friend2].value = true;
					this.OnTogglePressed(ChatType.Friend2);
					if (!_chatSelected)
					{
						this.guiInputController.ChangeScreenState(GuiScreens.Chat);
					}
				}
			}
			else if (InputRemapper.Instance.GetButtonUp("Friend3ChatShortcut"))
			{
				if (toggles[(int)ChatType.Friend3].collider.enabled && this.controller.numberFriendChatRooms >= 3)
				{
					this.toggles[(int)ChatType.Friend3].value = true;
					this.OnTogglePressed(ChatType.Friend3);
					if (!_chatSelected)
					{
						this.guiInputController.ChangeScreenState(GuiScreens.Chat);
					}
				}
			}
			UpdateChatToggle();

			UpdateRePaint();

			UpdateEditAlpha(false);

			UpdateEnabledColliders();
		}

		// Outside the panel check, so a queued hide still completes after the panel is disabled; a
		// hide wins over a pending focus.
		if (_hideQueued)
		{
			UIInput.selection = null;
			SetEditVisible(false);
			ClearForceFocus();

			_hideQueued = false;
		}
		else if (_forceFocusQueued)
		{
			ClearForceFocus();
			UIInput.selection = editText;
			SetEditVisible(true);
		}

		base.Update();
	}

	protected override bool ShouldShowTabPrefix()
	{
		return base.ShouldShowTabPrefix() && _chatSelected;
	}

	/// <summary>
	/// Applies a toggle queued by SetWidgetToggle. The activate key opens the Chat screen in
	/// single-line mode and clears forced focus in multiline mode; it is ignored while a hide is
	/// pending.
	/// </summary>
	private void UpdateChatToggle()
	{
		if (!panel.enabled) return;

		if (_toggleChangeQueued)
		{
			toggles[(int)newChatType].value = true;
			_toggleChangeQueued = false;
			UpdateFriendLabels();
		}

		if (InputRemapper.Instance.GetButtonDown("ToggleChatActive") && !_hideQueued)
		{
			if (!_multilineMode)
			{
				guiInputController.ChangeScreenState(GuiScreens.Chat);
			}
			else
			{
				ClearForceFocus();
			}
		}
	}

	internal void FocusToSendMessageTo(string user)
	{
		this._queuedText = "/w " + user + " ";
	}

	private void UpdateRePaint()
	{
		PaintChatLog(_cachedChatLog);
	}

	/// <summary>
	/// Moves alpha toward the goal at 2 per second, clamped there: 0.4 to 1.0 takes 0.3 s, about 18
	/// frames at 60 fps.
	/// </summary>
	private void UpdateEditAlpha(bool forceValueUpdate)
	{
		float deltaAlpha = _goalEditAlpha - _currEditAlpha;

		if (deltaAlpha == 0f && !forceValueUpdate)
			return;

		float newAlpha = _currEditAlpha;
		if (deltaAlpha > 0f)
		{
			newAlpha += 2.0f * Time.deltaTime;
			if (newAlpha > _goalEditAlpha)
				newAlpha = _goalEditAlpha;
		}
		else
		{
			newAlpha -= 2.0f * Time.deltaTime;
			if (newAlpha < _goalEditAlpha)
				newAlpha = _goalEditAlpha;
		}
		tabText.alpha = newAlpha;
		editTextBackground.alpha = newAlpha;
		cursorSprite.alpha = newAlpha;
		_currEditAlpha = newAlpha;
	}

	/// <summary>
	/// Runs once per change from SetEnabledToggles and needs all five toggles. A disabled channel
	/// gets disabledColor and no collider, which also blocks its shortcut in Update.
	/// </summary>
	void UpdateEnabledColliders()
	{
		if (_updateEnabledQueue && toggles.Count >= 5)
		{
			_updateEnabledQueue = false;

			ChatFlasher flash = toggles [(int)ChatType.Platoon].GetComponent<ChatFlasher> ();
			flash.SetNormalColor (_queuedPlatoonEnabled ? chatAvailableColor : disabledColor);
			toggles[(int)ChatType.Platoon].collider.enabled = _queuedPlatoonEnabled;

			flash =toggles [(int)ChatType.Friend1].GetComponent<ChatFlasher> ();
			flash.SetNormalColor (_queuedFriend1Enabled ? chatAvailableColor : disabledColor);
			toggles[(int)ChatType.Friend1].collider.enabled = _queuedFriend1Enabled;

			flash = toggles [(int)ChatType.Friend2].GetComponent<ChatFlasher> ();
			flash.SetNormalColor (_queuedFriend2Enabled ? chatAvailableColor : disabledColor);
			toggles[(int)ChatType.Friend2].collider.enabled = _queuedFriend2Enabled;

			flash = toggles [(int)ChatType.Friend3].GetComponent<ChatFlasher> ();
			flash.SetNormalColor (_queuedFriend3Enabled ? chatAvailableColor : disabledColor);
			toggles[(int)ChatType.Friend3].collider.enabled = _queuedFriend3Enabled;

			UpdateFriendLabels();
		}
	}

	public void OnSelected(bool selected)
	{
		if (selected)
		{
			ForceFocus();
		}
		else
		{
			_hideQueued = true;
		}
	}

	/// <summary>
	/// In single-line mode sending text also hides the Chat screen.
	/// </summary>
	protected override void ProcessEditText()
	{
		base.ProcessEditText();
		if (!_multilineMode)
		{
			guiInputController.ChangeScreenState(GuiScreens.Chat, GuiInputType.Hide);
		}
	}

	/// <summary>
	/// The label alpha jumps to the goal while other sprites fade; showing the edit box disables
	/// game input, hiding it re-enables it.
	/// </summary>
	private void SetEditVisible(bool visible)
	{
		_goalEditAlpha = visible ? 1.0f : EDIT_FADED_OUT_ALPHA;
		editText.value = visible ? _queuedText : " [ENTER] to type";
		editText.label.alpha = _goalEditAlpha;
		_queuedText = string.Empty;
		inputController.Enabled = !visible;
	}

	bool _chatInputEnabled = true;

	bool _isInPlatoon;
	internal void PlatoonUpdate(Platoon platoon)
	{
		_isInPlatoon = platoon.isInPlatoon;
	}

	internal void SetWidgetToggle(ChatType newType)
	{
		_toggleChangeQueued = true;
		newChatType = newType;
	}

	/// <summary>
	/// Toggles at indices 2, 3 and 4 take friend labels 0, 1 and 2.
	/// </summary>
	internal void UpdateFriendLabels()
	{
		if (toggles.Count >= 5)
		{
			for (int i = 0; i < 3; i++)
			{
				var flasher = toggles [i + (int)ChatType.Friend1].GetComponent<ChatFlasher> ();

				flasher.SetLabel (this.controller.GetFriendLabelString (i));
			}
		}
	}

	/// <summary>
	/// Global never flashes; other channels keep flashing until StopFlash runs for that type.
	/// </summary>
	private void StartFlash(ChatType type)
	{
		if (type != ChatType.Global)
		{
			var flasher = toggles [(int)type].GetComponent<ChatFlasher> ();

			UpdateFriendLabels ();

			if (flasher != null)
			{
				flasher.ShouldFlash (true);
			}
		}

	}

	private void StopFlash(ChatType type)
	{
		if (type != ChatType.Global)
		{
			var flasher = toggles [(int)type].GetComponent<ChatFlasher> ();
			if (flasher != null)
			{
				flasher.ShouldFlash (false);
			}
		}
	}

	/// <summary>
	/// Maps the active toggle to a ChatType by list position; a toggle not in the list (index -1)
	/// reports nothing.
	/// </summary>
	public void WidgetToggleChanged()
	{
		UIToggle currentToggle = UIToggle.GetActiveToggle(14);

		int currentToggleIndex = toggles.IndexOf (currentToggle);

		if (currentToggleIndex >= 0)
		{
			ChatType newState = (ChatType)currentToggleIndex;

			this.OnTogglePressed (newState);
		}
	}

	bool _updateEnabledQueue = false;
	bool _queuedPlatoonEnabled = false;
	bool _queuedFriend1Enabled = false;
	bool _queuedFriend2Enabled = false;
	bool _queuedFriend3Enabled = false;

	public void SetEnabledToggles(bool platoon, bool friend1, bool friend2, bool friend3)
	{
		// Only a real change raises the flag, so repeating the same values queues no work.
		if(_queuedPlatoonEnabled != platoon
			|| _queuedFriend1Enabled != friend1
			|| _queuedFriend2Enabled != friend2
			|| _queuedFriend3Enabled != friend3)
		{
			_updateEnabledQueue = true;

			_queuedPlatoonEnabled = platoon;
			_queuedFriend1Enabled = friend1;
			_queuedFriend2Enabled = friend2;
			_queuedFriend3Enabled = friend3;
		}
	}

	private bool _toggleChangeQueued = false;
	private ChatType newChatType;
}
