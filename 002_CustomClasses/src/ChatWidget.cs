/*
 * Drives the chat panel. After injection it applies the enabled setting, hooks input submit to
 * ProcessEditText, measures label layout and paints an empty log. Submitted text passes flood
 * detection, then goes to the ChatController as a slash command or as plain chat. PaintChatLog
 * lays ChatLog lines into the serverText labels, fading old lines unless chat is selected, resizes
 * the background and refreshes the tab label. FormatChatLine builds each line's colour and style
 * markup from the sender's role, rank, tags, room and whisper status.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using CustomClasses.Networking;
using Svelto.IoC;
using UnityEngine;

public class ChatWidget : MonoBehaviour, IInitialize
{
	/// <summary>
	/// Set one frame after ForceFocus and cleared by ClearForceFocus; it can only be read from this
	/// class and subclasses.
	/// </summary>
	protected bool _forceFocusQueued { get; private set; }

	[Inject(true)]
	internal ChatController controller { get; set; }

	[Inject(true)]
	internal ChatSettings chatSettings { private get; set; }

	public virtual void OnDependenciesInjected()
	{
		this.SetChatEnabled(this.chatSettings.GetEnabled());
		if (this.editText)
		{
			this.editText.onSubmit.Add(new EventDelegate(new EventDelegate.Callback(this.ProcessEditText)));
		}
		// Needs at least two labels before it records the first label's Y as the stack's start;
		// with fewer, _labelStartY stays 0.
		if (this.serverText.Length > 1)
		{
			Vector3 localPosition = this.serverText[0].transform.localPosition;
			this._labelStartY = localPosition.y;
		}
		if (this.serverTextBackground != null)
		{
			// _borderY is the difference between the first label's Y and the background's Y;
			// PaintChatLog uses it twice as vertical padding.
			float num = this._labelStartY;
			Vector3 localPosition2 = this.serverTextBackground.transform.localPosition;
			this._borderY = num - localPosition2.y;
		}
		ChatLog chatLog = new ChatLog();
		// Painting an empty log blanks every label, sizes the background for zero lines and sets
		// the tab text.
		this.OnDataChanged(chatLog);
		if (this.editText)
		{
			this.editText.characterLimit = NetworkSettings.ChatMaxCharCount;
		}
	}

	private void OnDestroy()
	{
		if (this.controller != null)
		{
			this.controller.UnRegisterWidget();
		}
	}

	protected virtual bool IsEditVisible()
	{
		return true;
	}

	protected internal void ForceFocus()
	{
		// RunNextFrame yields once, so the flag turns on the frame after this call, not
		// immediately.
		TaskRunner.Instance.Run(this.RunNextFrame(delegate
		{
			this._forceFocusQueued = true;
		}));
	}

	protected internal void ClearForceFocus()
	{
		this._forceFocusQueued = false;
	}

	private IEnumerator RunNextFrame(Action action)
	{
		yield return null;
		action();
		yield break;
	}

	protected virtual void Update()
	{
		// Reacts only on the frame the CycleChatMode button goes down and only when the edit field
		// is visible. Holding either Shift key passes toForward as false.
		if (!InputRemapper.Instance.GetButtonDown("CycleChatMode"))
		{
			return;
		}
		if (!this.IsEditVisible())
		{
			return;
		}
		bool toForward = !InputRemapper.Instance.GetKeyboardKey(KeyCode.LeftShift) && !InputRemapper.Instance.GetKeyboardKey(KeyCode.RightShift);
		this.controller.CycleChatMode(toForward);
	}

	protected virtual void ProcessEditText()
	{
		string value = UIInput.current.value;
		if (value.Length == 0)
		{
			return;
		}
		// A message rejected by flood detection is dropped and a warning is logged to chat
		// instead. In both cases the field is cleared afterwards.
		bool flag = FloodSilencer.ValidateFloodDetection();
		if (flag)
		{
			this.ProcessValidatedEditText(value);
		}
		else
		{
			this.DisplayFloodWarning();
		}
		this.editText.value = string.Empty;
	}

	private void ProcessValidatedEditText(string text)
	{
		// A leading slash marks a command, and every leading slash and space is trimmed, so "/
		// /help" reaches ProcessCommand as "help".
		if (text[0] == '/')
		{
			char[] trimChars = new char[]
			{
				'/',
				' '
			};
			text = text.TrimStart(trimChars);
			this.controller.ProcessCommand(text);
		}
		else
		{
			this.controller.SendText(string.Empty, text);
		}
	}

	private void DisplayFloodWarning()
	{
		this.controller.LogAlertMessage(this.floodWarningMessage);
	}

	internal void OnConnected()
	{
	}

	internal void OnDisconnected()
	{
	}

	internal void OnDataChanged(ChatLog chatLog)
	{
		this.PaintChatLog(chatLog);
	}

	internal virtual int PaintChatLog(ChatLog chatLog)
	{
		// Labels fill from index 0 while a line is young enough or chat is selected. The first
		// line that is too old stops the loop, and every label from there on is blanked.
		float num = Time.unscaledTime;
		float num2 = this._labelStartY;
		int num3 = 0;
		int num4 = 0;
		while (num4 < Mathf.Min(chatLog._lines.Count, this.serverText.Length))
		{
			ChatLog.Line line = chatLog._lines[num4];
			string text = this.FormatChatLine(line);
			UILabel uilabel = this.serverText[num4];
			float num5 = num - line._time;
			float num6 = 1f;
			// The last label slot starts at alpha 0.3 (1 minus 0.7) instead of 1.
			float num7 = (num4 != this.serverText.Length - 1) ? 0f : 0.7f;
			num6 -= num7;
			if (this._chatSelected || num5 < this._maxMessageAge)
			{
				// With the default float.MaxValue limit nothing fades. Otherwise a line loses up
				// to 0.3 alpha over its final 0.5 s. For example, with a 10 s limit a line aged
				// 9.75 s is 0.25 s into the fade and loses 0.25 / 0.5 * 0.3 = 0.15, giving alpha
				// 0.85.
				if (this._maxMessageAge != 3.40282347E+38f)
				{
					float num8 = this._maxMessageAge - 0.5f;
					if (!this._chatSelected && num5 > num8)
					{
						float num9 = num5 - num8;
						float num10 = num9 / 0.5f;
						num10 *= 0.3f;
						num6 -= num10;
					}
				}
				Vector3 localPosition = uilabel.transform.localPosition;
				localPosition.y = num2;
				uilabel.transform.localPosition = localPosition;
				uilabel.text = text;
				uilabel.alpha = num6;
				// The next label goes at this Y plus this label's printed height, so a wrapped
				// message pushes the later labels further along.
				num2 += uilabel.printedSize.y;
				num4++;
				num3++;
				continue;
			}
			break;
		}
		while (num4 < this.serverText.Length)
		{
			this.serverText[num4].text = string.Empty;
			num4++;
		}
		if (this.serverTextBackground != null)
		{
			// Height is the painted text height plus _borderY padding on both sides, never below
			// border z plus w; width keeps the current drawn width. For example, 60 of text with
			// _borderY 5 gives 70, raised to 80 if the borders sum to 80.
			float num11 = num2 - this._labelStartY;
			int num12 = (int)(this.serverTextBackground.drawingDimensions.z - this.serverTextBackground.drawingDimensions.x);
			int num13 = (int)(num11 + this._borderY * 2f);
			if ((float)num13 < this.serverTextBackground.border.z + this.serverTextBackground.border.w)
			{
				num13 = (int)(this.serverTextBackground.border.z + this.serverTextBackground.border.w);
			}
			this.serverTextBackground.SetDimensions(num12, num13);
		}
		this.UpdateChatModeString();
		return num3;
	}

	internal void UpdateChatModeString()
	{
		if (this.controller == null)
		{
			return;
		}
		ChatRoomType chatRoomType = this.controller.GetChatRoomType();
		string language = this.chatSettings.GetLanguage();
		string text2;
		// The neutral-language Mothership room shows only the language text, or "connecting..."
		// until at least one room exists and all are connected. Other rooms show their type name,
		// with the language appended for Mothership, or " (connecting...)" while not all rooms are
		// connected.
		if (chatRoomType == ChatRoomType.Mothership && language == "neutral")
		{
			text2 = ((this.controller.numberChatRooms != 0 && this.controller.allRoomsConnected) ? this.chatSettings.GetTextForLanguageId(language) : "connecting...");
		}
		else
		{
			text2 = (this._chatRoomTypeStrings.ContainsKey(chatRoomType) ? this._chatRoomTypeStrings[chatRoomType] : "UNKNOWN_CHAT_MODE");
			if (this.controller.numberChatRooms != 0 && this.controller.allRoomsConnected)
			{
				if (chatRoomType == ChatRoomType.Mothership)
				{
					string textForLanguageId = this.chatSettings.GetTextForLanguageId(language);
					if (textForLanguageId.Length > 0)
					{
						text2 = text2 + " (" + textForLanguageId + ")";
					}
				}
			}
			else
			{
				text2 += " (connecting...)";
			}
		}
		// The "[TAB] " hint appears by default only when the controller has more than one chat
		// room; subclasses can override ShouldShowTabPrefix.
		if (this.ShouldShowTabPrefix())
		{
			text2 = "[TAB] " + text2;
		}
		this.tabText.text = text2;
	}

	protected virtual bool ShouldShowTabPrefix()
	{
		return this.controller.numberChatRooms > 1;
	}

	private string ColorToHexString(Color c)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Each channel is scaled to 0..255 and written as two uppercase hex digits, and alpha is
		// ignored; for example, (1, 0.5, 0) gives "FF8000".
		stringBuilder.Append(Mathf.RoundToInt(c.r * 255f).ToString("X2"));
		stringBuilder.Append(Mathf.RoundToInt(c.g * 255f).ToString("X2"));
		stringBuilder.Append(Mathf.RoundToInt(c.b * 255f).ToString("X2"));
		return stringBuilder.ToString();
	}

	private bool TryParseRgbColorString(string colorString, ref Color col)
	{
		bool result = false;
		// Accepts only a six-character string read as three two-character hex pairs. On failure it
		// returns false and leaves col unchanged.
		if (colorString.Length == 6)
		{
			string s = colorString.Substring(0, 2);
			string s2 = colorString.Substring(2, 2);
			string s3 = colorString.Substring(4, 2);
			uint num;
			uint num2;
			uint num3;
			if (uint.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowHexSpecifier | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out num) && uint.TryParse(s2, NumberStyles.AllowLeadingWhite | NumberStyles.AllowHexSpecifier | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out num2) && uint.TryParse(s3, NumberStyles.AllowLeadingWhite | NumberStyles.AllowHexSpecifier | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out num3) && num <= 255u && num2 <= 255u && num3 <= 255u)
			{
				col.r = num / 255f;
				col.g = num2 / 255f;
				col.b = num3 / 255f;
				result = true;
			}
		}
		return result;
	}

	private string FormatChatLine(ChatLog.Line line)
	{
		// Name colour: developers, admins and moderators get gold. Ranked senders get neutral for
		// ranks 0–5, blue for 6–9 and gold for 10 and up, and other senders get neutral. An
		// unparseable rank keeps the body colour.
		string text = this._chatColourBody;
		string text2 = string.Empty;
		if (line._senderIsDeveloper || line._senderIsAdmin || line._senderIsModerator)
		{
			text = this._chatColourStrings[ChatColour.SpecialUserGold];
		}
		else if (line._senderIsRanked)
		{
			uint num;
			if (uint.TryParse(line._rank, out num))
			{
				if (num <= 5u)
				{
					text = this._chatColourStrings[ChatColour.Neutral];
				}
				else if (num - 6u <= 3u)
				{
					text = this._chatColourStrings[ChatColour.SpecialUserBlue];
				}
				else
				{
					text = this._chatColourStrings[ChatColour.SpecialUserGold];
				}
			}
		}
		else
		{
			text = this._chatColourStrings[ChatColour.Neutral];
		}
		bool flag = false;
		bool flag2 = false;
		// An empty sender skips all name, badge and tag markup, so only the colour tag comes
		// before the text.
		if (line._sender.Length > 0)
		{
			int num2 = 0;
			StringBuilder stringBuilder = new StringBuilder();
			string str = "";
			// Role tags DEV, ADM and MOD are skipped here because role badges come from the sender
			// flags. A "#" tag with six hex digits replaces the name colour, and the last such tag
			// wins. Numeric tags and "T_" are dropped, and at most three other tags are shown as
			// "[tag] ".
			for (int i = 0; i < line._tags.Count; i++)
			{
				if (!line._tags[i].Equals("DEV") && !line._tags[i].Equals("ADM") && !line._tags[i].Equals("MOD"))
				{
					int num3;
					int num4;
					if (line._tags[i].StartsWith("#") && line._tags[i].Length >= 7 && int.TryParse(line._tags[i].Substring(1, 6), NumberStyles.AllowLeadingWhite | NumberStyles.AllowHexSpecifier | NumberStyles.AllowTrailingWhite, null, out num4))
					{
						str = line._tags[i].Substring(1, 6);
					}
					else if (!int.TryParse(line._tags[i], out num3))
					{
						if (line._tags[i] != "T_")
						{
							if (num2++ < 3)
							{
								stringBuilder.Append("[" + line._tags[i] + "] ");
							}
						}
					}
				}
			}
			if (!string.IsNullOrEmpty(str))
			{
				text = str;
			}
			// Local messages are bold, with the name colour moved 20% toward white. Whispers are
			// italic, with it moved 20% toward black. A colour that fails to parse is used
			// unchanged.
			if (line._isLocalMsg)
			{
				Color color = Color.gray;
				if (this.TryParseRgbColorString(text, ref color))
				{
					color = Color.Lerp(color, Color.white, 0.2f);
					text = this.ColorToHexString(color);
				}
				text2 += "[b]";
				flag = true;
			}
			if (line._colour == ChatColour.Whisper)
			{
				Color color2 = Color.gray;
				if (this.TryParseRgbColorString(text, ref color2))
				{
					color2 = Color.Lerp(color2, Color.black, 0.2f);
					text = this.ColorToHexString(color2);
				}
				text2 += "[i]";
				flag2 = true;
			}
			// Opens the name colour and the "<"; each badge that follows switches to its own
			// colour and then restores the name colour.
			text2 = text2 + "[" + text + "]<";
			// Simulation-room lines get [ALL] in the neutral colour or, when marked as enemy,
			// [ENEMY] in the opponent colour; team-room lines get [TEAM] in the team colour.
			if (line._source == ChatRoomType.Simulation)
			{
				if (!line.isEnemy)
				{
					string str2 = text2;
					text2 = str2 + "[" + this._chatColourStrings[ChatColour.Neutral] + "][ALL][" + text + "] ";
				}
				else
				{
					string str3 = text2;
					text2 = str3 + "[" + this._chatColourStrings[ChatColour.OpponentTeam] + "][ENEMY][" + text + "] ";
				}
			}
			else if (line._source == ChatRoomType.SimulationTeam)
			{
				string str4 = text2;
				text2 = str4 + "[" + this._chatColourStrings[ChatColour.MyTeam] + "][TEAM][" + text + "] ";
			}
			if (line._senderIsDeveloper)
			{
				string str5 = text2;
				text2 = str5 + "[" + this._chatColourStrings[ChatColour.SpecialUserGold] + "][DEV][" + text + "] ";
			}
			if (line._senderIsAdmin)
			{
				string str6 = text2;
				text2 = str6 + "[" + this._chatColourStrings[ChatColour.SpecialUserGold] + "][ADM][" + text + "] ";
			}
			if (line._senderIsModerator)
			{
				string str7 = text2;
				text2 = str7 + "[" + this._chatColourStrings[ChatColour.SpecialUserGold] + "][MOD][" + text + "] ";
			}
			text2 += stringBuilder.ToString();
			if (line._senderIsRanked)
			{
				string str8 = text2;
				text2 = str8 + "[" + line._prettyTier + "[" + text + "]] ";
			}
			if (line._colour == ChatColour.Whisper)
			{
				Color color3 = Color.gray;
				if (this.TryParseRgbColorString(this._chatColourBody, ref color3))
				{
					color3 = Color.Lerp(color3, Color.black, 0.2f);
					string str9 = text2;
					text2 = str9 + line._sender + ">[-] [" + this.ColorToHexString(color3) + "]";
				}
			}
			else
			{
				string str10 = text2;
				// ">[-]" ends the name segment, then the body colour is opened for the message
				// text.
				text2 = str10 + line._sender + ">[-] [" + this._chatColourBody + "]";
			}
		}
		else
		{
			text2 = text2 + "[" + text + "]";
		}
		text2 += line._text;
		// Closing tags follow the reverse of the opening order, italic before bold, so the styles
		// nest.
		if (flag2)
		{
			text2 += "[/i]";
		}
		if (flag)
		{
			text2 += "[/b]";
		}
		return text2;
	}

	internal void SetChatEnabled(bool enabled)
	{
		this._chatEnabled = enabled;
		// Deactivating the GameObject also stops Unity from calling Update on this component, so
		// mode cycling stops too.
		base.gameObject.SetActive(enabled);
	}

	internal bool IsChatEnabled()
	{
		return this._chatEnabled;
	}

	private const string _chatRoomTypeStringPrefix = "[TAB] ";

	private const uint MIN_RANK_BLUE_COLOUR = 6u;

	private const uint RANK_GOLD_COLOUR = 10u;

	private const float _messageFadeTime = 0.5f;

	private const float _serverTextTopLineAlpha = 0.3f;

	/// <summary>
	/// Tab label names by room type; a type missing here is shown as "UNKNOWN_CHAT_MODE".
	/// </summary>
	private System.Collections.Generic.Dictionary<ChatRoomType, string> _chatRoomTypeStrings = new System.Collections.Generic.Dictionary<ChatRoomType, string>
	{
		{
			ChatRoomType.Platoon,
			"Platoon"
		},
		{
			ChatRoomType.Mothership,
			"Everyone"
		},
		{
			ChatRoomType.Simulation,
			"Everyone"
		},
		{
			ChatRoomType.SimulationTeam,
			"To team"
		},
		{
			ChatRoomType.Friend,
			"Friend"
		}
	};

	private System.Collections.Generic.Dictionary<ChatColour, string> _chatColourStrings = new System.Collections.Generic.Dictionary<ChatColour, string>
	{
		{
			ChatColour.Local,
			"0AA2EF"
		},
		{
			ChatColour.White,
			"FFFFFF"
		},
		{
			ChatColour.MyTeam,
			"0AA2EF"
		},
		{
			ChatColour.OpponentTeam,
			"CC0000"
		},
		{
			ChatColour.Whisper,
			"41D956"
		},
		{
			ChatColour.Warning,
			"FF0000"
		},
		{
			ChatColour.SpecialUserGold,
			"F68318"
		},
		{
			ChatColour.SpecialUserBlue,
			"0AA2EF"
		},
		{
			ChatColour.Neutral,
			"CCCCCC"
		},
		{
			ChatColour.Alert,
			"FF0000"
		}
	};

	private string _chatColourBody = "FFFFFF";

	public UILabel[] serverText;

	public UILabel tabText;

	public UIInput editText;

	public UISprite serverTextBackground;

	public UIPanel panel;

	internal string floodWarningMessage = "Flood detected. Please wait...";

	protected bool _hideQueued;

	protected bool _multilineMode;

	/// <summary>
	/// float.MaxValue means no age limit and no fade; PaintChatLog checks for this exact value.
	/// </summary>
	protected float _maxMessageAge = float.MaxValue;

	/// <summary>
	/// While selected, every line is painted whatever its age and without fading.
	/// </summary>
	protected bool _chatSelected;

	protected bool _chatEnabled;

	private float _labelStartY;

	private float _borderY;

	protected bool mouseWasLocked;
}
