/*
 * Runs the in-game chat client: it joins the lobby, battle, battle-team, platoon and friend rooms,
 * sends and receives chat and moderation messages, keeps a short per-room history, and tells the
 * HUD chat widget what to show. Settings callbacks registered on each world switch drive joining:
 * once settings load, the profanity filter is loaded and either the battle rooms or the lobby room
 * is joined. Outgoing text goes through SendText or ProcessCommand. Incoming messages enter
 * through OnMessage, and every line, local or remote, ends up in ProcessRoomMessage, which files
 * it in a log, raises the new-message signal and repaints the widget. Three fields decide where
 * things go: _currentSendRoomType picks the room for plain text, _currentWhisperRoomType picks the
 * room for whispers and moderation messages, and _currentChatLogType picks which log is shown.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class ChatController : Svelto.Context.IWaitForFrameworkDestruction, Svelto.IoC.IInitialize
{
    public ChatController(ChatControllerMode controllerMode)
    {
        // Creates the three shared logs up front, so lookups in _chatLogs for Platoon, Simulation
        // and Mothership always succeed. Battle-team lines share the Simulation log, and friend
        // rooms keep their own logs.
        Utility.Console.SystemLog(string.Format("create ChatController. mode: {0}. GameState: {1}. IsMultiplayer: {2}", controllerMode, WorldSwitching.GetGameState(), WorldSwitching.IsMultiplayer()));

        this._controllerMode = controllerMode;

        this._chatLogs[ChatRoomType.Platoon] = new ChatLog();
        this._chatLogs[ChatRoomType.Simulation] = new ChatLog();
        this._chatLogs[ChatRoomType.Mothership] = new ChatLog();
    }

    public void OnDependenciesInjected()
    {
        // Registers again on every world switch, then loads the settings. The loaded callback is
        // OnLanguageSelected, which loads the filter and joins rooms for the new world.
        worldSwitch.OnWorldJustSwitched += (bool isShortTransition) =>
        {
            RegisterSettingsCallbacks();
            chatSettings.Load(serviceRequestFactory);
        };
    }

    public bool isReady
    {
        get
        {
            // Ready only once the widget has called RegisterWidget.
            return (_widget != null);
        }
    }

    private bool PlayChatSounds
    {
        get
        {
            // Sounds are off when no config is loaded.
            return Config.Current != null && Config.Current.Chat.MessageSounds;
        }
    }

    public void SetChatEnabled(bool enabled)
    {
        // The flag is kept even while there is no widget, so RegisterWidget can apply it later.
        _chatEnabled = enabled;

        if (_widget != null)
        {
            _widget.SetChatInputEnabled(_chatEnabled);
        }
    }

    private void OnToggleChanged(HUDChatWidget.ChatType newType)
    {
        Utility.Console.Log("[ChatController] Switching to: " + newType.ToString());

        // Selecting a tab only changes the send and log rooms when a matching room is connected.
        // Otherwise the current rooms stay, but the change event and repaint still run.
        switch (newType)
        {
            case HUDChatWidget.ChatType.Global:
                // The Global tab prefers the lobby room and falls back to the battle room.
                if (_roomControllers.ContainsKey(ChatRoomType.Mothership))
                {
                    _currentSendRoomType = ChatRoomType.Mothership;
                    _currentChatLogType = ChatRoomType.Mothership;
                }
                else if (_roomControllers.ContainsKey(ChatRoomType.Simulation))
                {
                    _currentSendRoomType = ChatRoomType.Simulation;
                    _currentChatLogType = ChatRoomType.Simulation;
                }
                break;

            case HUDChatWidget.ChatType.Platoon:
                if (_roomControllers.ContainsKey(ChatRoomType.Platoon))
                {
                    _currentSendRoomType = ChatRoomType.Platoon;
                    _currentChatLogType = ChatRoomType.Platoon;
                }
                break;

            case HUDChatWidget.ChatType.Friend1:
                SetToFriendPage(0);
                break;

            case HUDChatWidget.ChatType.Friend2:
                SetToFriendPage(1);
                break;

            case HUDChatWidget.ChatType.Friend3:
                SetToFriendPage(2);
                break;
        }

        FireChangedEvent();

        PaintAllWidgets();
    }   

    private void FireChangedEvent()
    {
        // Any non-friend room maps to its tab through _chatTypeDict, so battle-team sending
        // reports the Global tab. Friend pages map by index, and an index outside 0 to 2 fires
        // nothing.
        if (_currentSendRoomType != ChatRoomType.Friend)
        {
            OnCycleChanged(_chatTypeDict[_currentSendRoomType]);
            return;
        }
        else if(_friendChatIndex > -1)
        { 
            switch(_friendChatIndex)
            {
                case 0:
                    OnCycleChanged(HUDChatWidget.ChatType.Friend1);
                    break;
                case 1:
                    OnCycleChanged(HUDChatWidget.ChatType.Friend2);
                    break;
                case 2:
                    OnCycleChanged(HUDChatWidget.ChatType.Friend3);
                    break;
            }
        }
    }

    private void RegisterSettingsCallbacks()
    {
        chatSettings.RegisterOnLoaded(OnLanguageSelected);
        chatSettings.RegisterOnLanguageChanged(OnLanguageChanged);
        chatSettings.RegisterOnChatEnabledChanged(OnEnabledChanged);
        chatSettings.RegisterOnFilterEnabledChanged(OnFilterEnabledChanged);
    }

    private void UnregisterCallbacks()
    {
        chatSettings.UnregisterCallbacks(OnLanguageSelected, OnLanguageChanged, OnEnabledChanged, OnFilterEnabledChanged);
    }

    private void OnLanguageSelected(Dictionary<string, string> languageDictionary, string language)
    {
        // Loads the filter for the chosen language before joining, so the first incoming lines are
        // already filtered.
        profanityFilter.LoadDataBase(language);

        // Only a multiplayer battle joins the battle rooms. Every other state, including
        // single-player battles, joins the lobby room.
        if (WorldSwitching.GetGameState() == GameState.Simulation && WorldSwitching.IsMultiplayer())
        {
            JoinSimulationChat();
        }
        else
        {
            JoinMothershipChat();
        }
    }

    private void JoinMothershipChat()
    {
        // All three current room fields point at the lobby room, so text, whispers and the shown
        // log all go there.
        _currentChatLogType = _currentSendRoomType = _currentWhisperRoomType = ChatRoomType.Mothership;

        // The room name comes back asynchronously. The join happens in the callback, after this
        // method has returned.
        PlayerIOChat.Instance.GenerateMothershipRoomName(_roomNameMothership, chatSettings.GetLanguage(), (name) =>
        {
            JoinChatRoom(ChatRoomType.Mothership, name, true);
        });
    }

    private void JoinSimulationChat()
    {
        // The send room is left for the team check below, because it depends on whether the mode
        // has team chat.
        _currentChatLogType = _currentWhisperRoomType = ChatRoomType.Simulation;

        string gameModeType = WorldSwitching.GetGameModeType().ToString();
        // Server address, port, level and the night flag together identify one match. All players
        // in the same match build the same string.
        string server = LobbyClientUnity.ipAddress + ":" + LobbyClientUnity.port + "-" + LobbyClientUnity.levelToEnter + LobbyClientUnity.nightBattle;
        // The first 24 hex characters of the MD5 of the server string give a fixed-length id for
        // the match, so everyone in the match ends up in the same "Battle.<mode>-<id>" room.
        string guid = StringEncUtil.CalculateMD5Hash(server).Substring(0, 24);

        string roomPrefix = gameModeType + "-" + guid;
        string roomName = _roomNameSimulationPrefix + roomPrefix;
        JoinChatRoom(ChatRoomType.Simulation, roomName, true);

        if (GameModeUtil.HasTeamChat(WorldSwitching.GetGameModeType()))
        {
            // In team modes plain text goes to the team room, while whispers and the shown log
            // stay on the all-players battle room.
            _currentSendRoomType = ChatRoomType.SimulationTeam;
            // Appends the local team number, so each team in a match gets its own room, for
            // example "Battle.Team.<mode>-<id>.1".
            string roomPrefixTeam = _roomNameSimulationTeamPrefix + roomPrefix + "." + LobbyClientUnity.GetMyTeam();
            JoinChatRoom(ChatRoomType.SimulationTeam, roomPrefixTeam, true);
        }
        else
        {
            _currentSendRoomType = ChatRoomType.Simulation;
        }
    }

    public void LeaveMothershipChat()
    {
        if (_roomControllers.ContainsKey(ChatRoomType.Mothership))
        {
            // Removes the entry after disconnecting, so numberChatRooms no longer counts this room
            // and Global-tab fallbacks skip it.
            _roomControllers[ChatRoomType.Mothership].Disconnect(true);
            _roomControllers.Remove(ChatRoomType.Mothership);
        }
    }

    private void JoinChatRoom(ChatRoomType chatRoomType, string roomName, bool disposable)
    {
        ChatRoomController oldController;
        // Only one controller per room type is kept. An existing one is disconnected before it is
        // replaced, for example when a platoon id changes.
        if (_roomControllers.TryGetValue(chatRoomType, out oldController) && oldController != null)
        {
            oldController.Disconnect(true);
        }

        // The controller is stored before Connect is called, so the map already holds it when
        // connection work starts.
        _roomControllers[chatRoomType] = new ChatRoomController(this, chatRoomType, chatSettings.GetLanguage(), roomName, disposable);
        _roomControllers[chatRoomType].Connect();

        // Refreshes the widget toggles, since the Platoon toggle depends on this map.
        UpdateEnabledToggles();
    }

    public void OnFrameworkDestroyed()
    {
        // Disconnects every room, including friend rooms, then empties both collections and drops
        // the settings callbacks. Afterwards no rooms are held.
        foreach (var kv in _roomControllers)
        {
            if (kv.Value != null)
            {
                kv.Value.Disconnect(false);
            }
        }

        _roomControllers.Clear();

        foreach (var friendChat in _friendChats)
        {
            if (friendChat._roomController != null)
            {
                friendChat._roomController.Disconnect(false);
            }
        }

        _friendChats.Clear();

        UnregisterCallbacks();
    }

    internal void OnDisconnect(ChatRoomType roomType, string roomName, bool logIt)
    {
        // The counter never goes below zero, even if more disconnects than connects are reported.
        if (_numRoomsConnected > 0)
        {
            bool allConnectedOld = allRoomsConnected;
            --_numRoomsConnected;

            // The widget is told only on the change from all-connected to not-all-connected. For
            // example, with 2 rooms and 2 connected, one disconnect gives 1 < 2 and fires once,
            // and a second disconnect fires nothing more.
            if (allConnectedOld == true && allRoomsConnected == false && _widget != null)
            {
                _widget.OnDisconnected();
            }
        }

        // Even when the line is not logged, the connection count above is still updated.
        if (!logIt)
        {
            return;
        }

        if (roomType == ChatRoomType.Mothership)
        {
            LogDebugMessage("Disconnected from [b]" + roomName + "[/b] chat");
        }
        else if (roomType == ChatRoomType.Simulation)
        {
            LogDebugMessage("Disconnected from [b]Battle[/b] chat");
        }
        else if (roomType == ChatRoomType.SimulationTeam && CustomClasses.ModerationData.IsMod)  // DEBUG
        {
            Utility.Console.Log("Disconnected from Battle Team chat");
        }
    }

    private void OnLanguageChanged(string language)
    {
        // Leaves the lobby room and clears the cached lobby name, so a fresh name is generated for
        // the new language before rejoining.
        LeaveMothershipChat();
        PlayerIOChat.Instance.ClearMothershipRoomName();

        profanityFilter.LoadDataBase(language);

        JoinMothershipChat();
    }

    private void OnEnabledChanged(bool enabled)
    {
        // Uses _widget without a null check, so it relies on the widget having registered.
        _widget.SetChatEnabled(enabled);
    }

    private void OnFilterEnabledChanged(bool enabled)
    {
        profanityFilter.SetEnabled(enabled);
    }

    /// <summary>
    /// Called from ChatWidget when it is ready to be used
    /// </summary>
    internal void RegisterWidget(HUDChatWidget widget)
    {
        // Hooks tab presses and applies any enable state set before the widget existed.
        _widget = widget;

        _widget.OnTogglePressed += OnToggleChanged;

        _widget.SetChatInputEnabled(_chatEnabled);
    }

    internal void UnRegisterWidget()
    {
        // Call only after RegisterWidget, because _widget is used directly.
        _widget.OnTogglePressed -= OnToggleChanged;
    }

    internal void RemoveAngleBrackets(ref string text)
    {
        // Strips both brackets wherever they appear, for example "a<b>c" becomes "abc".
        text = text.Replace("<", string.Empty);
        text = text.Replace(">", string.Empty);
    }

    internal void RemoveColourFormatter(ref string text)
    {
        // Strips square brackets, which the chat text uses for [b] and colour markup.
        text = text.Replace("[", string.Empty);
        text = text.Replace("]", string.Empty);
    }

    private bool CanColourText(List<string> userFlags)
    {
        // Returns true for any flags, so ProcessRoomMessage keeps colour markup in every line.
        return true;
    }

    internal void SendText(string recipient, string text)
    {
        // Note that the message parameters here should match what is created in ChatRoomController.AppendMessageToLog()
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(_chatMessageType);
        // An empty recipient sends to the current send room. A named recipient is a whisper and
        // goes to the whisper room.
        ChatRoomType recipientRoomType = ((recipient.Length == 0) ? _currentSendRoomType : _currentWhisperRoomType);

        // Outside battle mode the team field is sent as -1.
        int myTeam = -1;

        if (_controllerMode == ChatControllerMode.Simulation)
        {
            myTeam = LobbyClientUnity.GetMyTeam();
        }

        // Outgoing layout: room type as Int32, recipient, text, team. The incoming layout read in
        // ProcessChatMessage instead has the sender at index 2 and the text at 3.
        msg.Add((Int32)recipientRoomType);
        msg.Add(recipient);
        msg.Add(text);
        msg.Add(myTeam);

        ChatRoomController sendRoom = null;

        // When a friend page is selected, both plain text and whispers go to that friend's room,
        // chosen by _friendChatIndex.
        if (_currentSendRoomType != ChatRoomType.Friend)
        {
            _roomControllers.TryGetValue(recipientRoomType, out sendRoom);
        }
        else
        {
            sendRoom = _friendChats[_friendChatIndex]._roomController;
        }

        if (sendRoom != null)
        {
            sendRoom.Send(msg);
        }
        else
        {
            Utility.Console.LogError("Tried to send chat message to a room we're not connected to [" + recipientRoomType + "]");
        }

        // Own plain text shows in the Local colour, and own whispers in the Whisper colour.
        ChatColour messageColour = ChatColour.Local;

        if (recipient.Length != 0)
        {
            messageColour = ChatColour.Whisper;
        }

        if (PlayChatSounds == true)
        {
            Fabric.EventManager.Instance.PostEvent("GUI_Chat_Message_Sent");
        }

        // Echoes the message into the local log at once. ProcessChatMessage skips lines whose
        // sender matches our own name, so it is not shown twice.
        ProcessRoomMessage(recipientRoomType, PlayerIOUtility.Instance.MyPlayerName, text, messageColour, _myUserFlags, true, false);

        if (CustomClasses.ModerationData.HasModerationPowers())
        {
            Utility.Console.SystemLog(string.Format("(CHAT {0}) {1}: {2}", recipientRoomType, PlayerIOUtility.Instance.MyPlayerName, text));
        }
    }

    public void SendRefreshPlayerMessage()
    {
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(REFRESH_PLAYER_MESSAGE_TYPE);

        ChatRoomController controller;

        // Sends nothing when the current send room has no controller here, which includes friend
        // pages.
        if (_roomControllers.TryGetValue(_currentSendRoomType, out controller))
        {
            controller.Send(msg);
        }
    }

    private void UpdateEnabledToggles()
    {
        if (_widget != null)
        {
            // Friend toggles follow the number of friend chats. For example, 2 friends gives true,
            // true, false for pages 1 to 3.
            _widget.SetEnabledToggles(_roomControllers.ContainsKey(ChatRoomType.Platoon), _friendChats.Count > 0, _friendChats.Count > 1, _friendChats.Count > 2);
        }
    }

    internal void CycleChatMode()
    {
        // With no argument, cycling goes forward.
        CycleChatMode(true);
    }

    internal void CycleChatMode(bool forward)
    {
        // Only the first three friend chats have pages.
        int numFriendPages = UnityEngine.Mathf.Min(3, _friendChats.Count);
        // Walks room types as integers from 0 up to Friend and wraps around at both ends. This
        // relies on Friend being the highest value used.
        int type = (int)_currentSendRoomType;

        while(true)
        {
            // While on the friend type, steps through the friend pages first. For example, going
            // forward with 2 pages from index 0 gives index 1, which is valid and stops the loop.
            // From index 1 it gives 2, which is out of range, so the loop moves on to the next
            // room type.
            if(type == (int)ChatRoomType.Friend && numFriendPages > 0)
            {
                _friendChatIndex = forward ? _friendChatIndex + 1 : _friendChatIndex - 1;

                if (_friendChatIndex < numFriendPages && _friendChatIndex >= 0)
                    break;
            }

            // Moves to the next or previous room type, wrapping from Friend+1 back to 0 and from
            // -1 to Friend.
            type = forward ? type + 1 : type - 1;

            if (type == (int)ChatRoomType.Friend + 1)
                type = 0;
            if (type == -1)
                type = (int)ChatRoomType.Friend;

            if (type == (int)ChatRoomType.Friend)
            {
                // With no friend pages, arriving at Friend from Friend ends the loop and falls
                // back to the whisper room.
                if (numFriendPages == 0 && type == (int)_currentSendRoomType)
                {
                    type = (int)_currentWhisperRoomType;
                    break;
                }
                // Entering the friend type starts just outside the page range, so the next pass
                // lands on page 0 going forward, or on the last page going backward.
                _friendChatIndex = forward ? -1 : numFriendPages;
            }
            else if (_roomControllers.ContainsKey((ChatRoomType)type) || type == (int)_currentSendRoomType)
                break;
        }

        _currentSendRoomType = (ChatRoomType)type;

        //don't really want this to have two different states
        FireChangedEvent();

        // SimulationTeam has no log of its own, so when sending to the team room the shown log
        // stays on the battle log.
        if (_chatLogs.ContainsKey(_currentSendRoomType) || _currentSendRoomType == ChatRoomType.Friend)
        {
            _currentChatLogType = _currentSendRoomType;
        }

        switch (_currentChatLogType)
        {
            case ChatRoomType.Mothership:
            case ChatRoomType.Simulation:
                // Uses _widget without a null check, so cycling assumes a registered widget.
                _widget.SetWidgetToggle(HUDChatWidget.ChatType.Global);
                break;
            case ChatRoomType.Platoon:
                _widget.SetWidgetToggle(HUDChatWidget.ChatType.Platoon);
                break;
            case ChatRoomType.Friend:
                switch(_friendChatIndex)
                {
                    case 0:
                        _widget.SetWidgetToggle(HUDChatWidget.ChatType.Friend1);
                        break;
                    case 1:
                        _widget.SetWidgetToggle(HUDChatWidget.ChatType.Friend2);
                        break;
                    case 2:
                        _widget.SetWidgetToggle(HUDChatWidget.ChatType.Friend3);
                        break;
                }
                break;
        }

        PaintAllWidgets();
    }

    internal ChatRoomType GetChatRoomType()
    {
        return _currentSendRoomType;
    }

    /// <summary>
    /// Silences a player. 
    /// </summary>
    [Obsolete("Use new chat command system instead")]
    private void Silence(string user, bool silenceFlag)
    {
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(_muteMessageType);
        msg.Add(user);
        msg.Add(silenceFlag);
        // Moderation messages go to the whisper room, which is the lobby room or the battle room
        // depending on the world.
        SendMessageToWhisperRoom(msg);
    }

    /// <summary>
    /// Ignores a player. 
    /// </summary>
    private void Ignore(string user, bool ignoreFlag)
    {
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(_ignoreMessageType);
        msg.Add(user);
        msg.Add(ignoreFlag);
        SendMessageToWhisperRoom(msg);

        // Updates the local ignore list as well, so ProcessChatMessage starts or stops dropping
        // this sender's lines straight away.
        ignoreList.Set(user, ignoreFlag);
    }

    /// <summary>
    /// Developer test.
    /// </summary>
    private void DevTest()
    {
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(_devTestMessageType);
        SendMessageToWhisperRoom(msg);
    }

    /// <summary>
    /// Suspends a player.
    /// </summary>
    [Obsolete("Use new chat command system instead")]
    private void Suspend(string recipient, bool suspend, string reason)
    {
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(_suspendMessageType);
        msg.Add(recipient);
        msg.Add(suspend);
        msg.Add(reason);
        SendMessageToWhisperRoom(msg);
    }

    /// <summary>
    /// Warn a player.
    /// </summary>
    [Obsolete("Use new chat command system instead")]
    private void Warn(string recipient, string reason)
    {
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(_warnMessageType);
        msg.Add(recipient);
        msg.Add(reason);
        SendMessageToWhisperRoom(msg);
    }

    private void AckWarning(bool isSuspensionAck)
    {
        // Sent when the warning dialog is acknowledged. It echoes whether the notice was a
        // suspension.
        PlayerIOClient.Message msg = PlayerIOClient.Message.Create(_acknowldgeWarning);
        msg.Add(isSuspensionAck);
        SendMessageToWhisperRoom(msg);
    }

    internal void SendMessageToWhisperRoom(PlayerIOClient.Message message)
    {
        ChatRoomType whisperRoomType = _currentWhisperRoomType;

        // Logs an error and sends nothing when the whisper room is not connected.
        if (_roomControllers.ContainsKey(whisperRoomType))
        {
            _roomControllers[whisperRoomType].Send(message);
        }
        else
        {
            Utility.Console.LogError("Tried to send " + message.Type + " message to a room we're not connected to [" + whisperRoomType.ToString() + "]");
        }
    }

    internal void OnMessage(PlayerIOClient.Message message)
    {
        // Message types not listed here are ignored.
        switch (message.Type)
        {
            case _chatMessageType:
                ProcessChatMessage(message);
                break;
            case _chatErrorMessageType:
                ProcessChatErrorMessage(message);
                break;
            case _userFlagsMessageType:
                ProcessUserFlagsMessage(message);
                break;
            case _sendClientWarning:
                ProcessWarningMessage(message);
                break;
        }
    }

    private void ProcessChatMessage(PlayerIOClient.Message message)
    {
        // Pricesses a chat message
        // Can't trust the contents of the message, so we must try..catch it.

        try
        {
            // Incoming layout: 0 room type, 1 recipient, 2 sender, 3 text, 4 team, with optional
            // sender flags at 5. The text is filtered before any other use.
            ChatRoomType messageChatRoomType = (ChatRoomType)message.GetInt(0);
            string sender = message.GetString(2);
            string recipient = message.GetString(1);
            string text = profanityFilter.FilterString(message.GetString(3));
            int playerTeam = message.GetInt(4);

            ChatColour messageColour = ChatColour.White;
            bool isEnemy = false;

            List<string> userFlags = new List<string>();

            // If sender is not on our ignore list
            if (ignoreList.ShouldIgnore(sender) == false)
            {
                if (_controllerMode == ChatControllerMode.Simulation)
                {
                    try
                    {
                        // Prefers the lobby's team for the sender. If that lookup throws, the team
                        // from the message is kept.
                        playerTeam = LobbyClientUnity.GetTeamId(sender);
                    }
                    catch
                    {
                    }

                    isEnemy = !(playerTeam == LobbyClientUnity.GetMyTeam());

                    // In battle mode the colour shows whether the sender is on our team or the
                    // enemy's.
                    messageColour = isEnemy ? ChatColour.Enemy : ChatColour.Friend;
                }

                // A non-empty recipient marks a whisper, and the Whisper colour wins over the team
                // colour.
                if (recipient.Length != 0)
                {
                    messageColour = ChatColour.Whisper;
                }

                // Flags are optional, so older or shorter messages still parse with an empty flag
                // list.
                if (message.Count > 5)
                {
                    userFlags = BuildUserFlagsList(message.GetString(5));
                }

                // Don't double-post a chat message sent my me
                if (sender.Equals(PlayerIOUtility.Instance.MyPlayerName, StringComparison.OrdinalIgnoreCase) == false)
                {
                    ProcessRoomMessage(messageChatRoomType, sender, text, messageColour, userFlags, false, isEnemy);

                    if (CustomClasses.ModerationData.HasModerationPowers())
                    {
                        Utility.Console.SystemLog(string.Format("(CHAT {0}) {1}: {2}", messageChatRoomType, sender, text));
                    }
                }
            }
        }
        catch (Exception e)
        {
            Utility.Console.LogError("Error in ProcessChatMessage(): " + e);
        }
    }

    private void ProcessChatErrorMessage(PlayerIOClient.Message message)
    {
        // Display warning message

        LogWarningMessage(message.GetString(0));
    }

    private void ProcessUserFlagsMessage(PlayerIOClient.Message message)
    {
        // Initialise our user flags
        // Can't trust the contents of the message, so we must try..catch it.

        try
        {
            // Remove old entries
            CustomClasses.ModerationData.Reset();
            // Clears the previous moderation state first, so dropped roles do not linger from an
            // earlier message.
            _myUserFlags.Clear();

            for (uint i = 0; i < message.Count; ++i)
            {
                // Store user flag
                string flagString = message.GetString(i);

                // Matching ignores case, and higher roles imply lower ones. DEV sets dev, admin
                // and mod, and ADM sets admin and mod.
                switch (flagString.ToUpper())
                {
                    case _userFlagModerator:
                        CustomClasses.ModerationData.IsMod = true;
                        break;
                    case _userFlagAdmin:
                        CustomClasses.ModerationData.IsAdmin = true;
                        CustomClasses.ModerationData.IsMod = true;
                        break;
                    case _userFlagDeveloper:
                        CustomClasses.ModerationData.IsDev = true;
                        CustomClasses.ModerationData.IsAdmin = true;
                        CustomClasses.ModerationData.IsMod = true;
                        break;
                    default:
                        // nothing
                        break;
                }

                // Stores each flag as received, not upper-cased, in the static list shared by all
                // instances. SendText attaches it to our own echoed lines.
                _myUserFlags.Add(message.GetString(i));
            }

            Utility.Console.SystemLog(string.Format("Processed ModerationData flags. M:{0} A:{1} D:{2}", CustomClasses.ModerationData.IsMod, CustomClasses.ModerationData.IsAdmin, CustomClasses.ModerationData.IsDev));
        }
        catch (Exception e)
        {
            Utility.Console.LogError("Error in ProcessUserFlagsMessage(): " + e);
        }
    }

    private void ProcessWarningMessage(PlayerIOClient.Message message)
    {
        // Warnings are shown only while the whisper room is connected. Otherwise the message is
        // dropped.
        if (_roomControllers.ContainsKey(_currentWhisperRoomType))
        {
            // Can't trust the contents of the message, so we must try..catch it.
            try
            {
                string mod = message.GetString(0);
                string reason = message.GetString(1);

                // Layout: 0 issuing moderator, 1 reason, 2 warning count, 3 suspension flag.
                int numWarnings = message.GetInt(2);

                bool isSuspension = message.GetBoolean(3);

                string title, body;

                if (isSuspension)
                {
                    title = "ACCOUNT SUSPENDED";
                    body = "ACCOUNT SUSPENDED: Your account has been permanently suspended. Other users will not see text that you type and you will be prevented form entering online battles. Please contact support@game-studio.example to find out why.";
                }
                else
                {
                    title = "MODERATOR WARNING";
                    // For example, a count of 2 reads "This is warning 2 of 3".
                    body = mod + " has issued you with a warning that reads - " + reason + ".\nThis is warning " + numWarnings.ToString() + " of 3, when you get to 3 you will be suspended";
                }

                // The callback captures isSuspension, so the acknowledgement echoes the kind of
                // notice that was shown.
                chatWarningDialogue.Execute(title, body, () => { AckWarning(isSuspension); });
            }
            catch (Exception e)
            {
                Utility.Console.LogError("Error in ProcessUserFlagsMessage(): " + e);
            }
        }
    }

    private List<string> BuildUserFlagsList(string flagString)
    {
        List<string> userFlags = new List<string>();

        // Split apart string into list of flags
        char[] delimiterChars = { ' ' };
        // Splits on single spaces, for example "MOD T_ 4" gives ["MOD","T_","4"]. Two spaces in a
        // row produce an empty entry.
        string[] flags = flagString.Split(delimiterChars);

        foreach (string flag in flags)
        {
            userFlags.Add(flag);
        }

        return userFlags;
    }

    internal void LogMessage(string text, string sender = null)
    {
        if (sender == null)
        {
            sender = string.Empty;
        }

        // Local notice in the current send room's log, with no sound, since isLocal is true.
        ProcessRoomMessage(_currentSendRoomType, sender, text, ChatColour.Local, new List<string>(), true, false);

        Utility.Console.Log("(CHAT) " + text);
    }

    internal void LogDebugMessage(string text)
    {
        // Log a debug message
        ProcessRoomMessage(_currentWhisperRoomType, string.Empty, text, ChatColour.Local, new List<string>(), true, false);

        Utility.Console.Log("(CHAT) " + text);
    }

    internal void LogWarningMessage(string text)
    {
        // Log a warning message
        ProcessRoomMessage(_currentWhisperRoomType, string.Empty, text, ChatColour.Warning, new List<string>(), false, false);

        Utility.Console.LogWarning("(CHAT) " + text);
    }

    internal void LogAlertMessage(string text)
    {
        // Log an alert message
        ProcessRoomMessage(_currentWhisperRoomType, string.Empty, text, ChatColour.Alert, new List<string>(), false, false);

        Utility.Console.LogWarning("(CHAT) " + text);
    }

    internal void OnConnect(ChatRoomType roomType, string roomName)
    {
        // Friend rooms are not in _roomControllers, so any connects they report raise the count
        // without raising numberChatRooms.
        ++_numRoomsConnected;

        // Tells the widget once the count reaches the number of rooms. For example, with 2 rooms
        // the second connect gives 2 <= 2.
        if (allRoomsConnected && _widget != null)
        {
            _widget.OnConnected();
        }

        if (roomType == ChatRoomType.Mothership)
        {
            LogDebugMessage("Connected to [b]" + roomName + "[/b] chat");
        }
        else if (roomType == ChatRoomType.Simulation)
        {
            LogDebugMessage("Connected to [b]Battle[/b] chat");
        }
        else if (roomType == ChatRoomType.SimulationTeam && CustomClasses.ModerationData.IsMod) // DEBUG
        {
            Utility.Console.Log("Connected to Battle Team chat");
        }
    }

    private void PaintAllWidgets()
    {
        if (_widget == null)
        {
            return;
        }
        // A friend page shows that friend's log, chosen by _friendChatIndex. Other pages show the
        // shared log for _currentChatLogType.
        if(_currentSendRoomType == ChatRoomType.Friend)
        {
            _widget.OnDataChanged(_friendChats[_friendChatIndex]._chatLog);
            return;
        }
        _widget.OnDataChanged(_chatLogs[_currentChatLogType]);
    }

    internal void FocusToSendMessageTo(string user)
    {
        // Uses _widget without a null check.
        _widget.FocusToSendMessageTo(user);
    }

    internal void ProcessCommand(string text)
    {
        // Split command into two parts

        try
        {
            string command = string.Empty;
            string argumentsString = string.Empty;
            // Splits at the first space, then runs the command. Any exception while running it
            // becomes a red chat line instead of propagating.
            SplitCommandParam(text, out command, out argumentsString);

            ProcessChatCommand(command, argumentsString);
        }
        catch (Exception)
        {
            LogDebugMessage("[ff0000]An error occured while executing command.");
        }
    }

    private bool SplitCommandParam(string input, out string cmd, out string param)
    {
        // For example, "w bob hi there" gives cmd "w" and param "bob hi there". "help" has no
        // space, so it gives cmd "help", an empty param and a return of false.
        int firstSpacePos = input.IndexOf(" ");
        bool isSucceeded = (firstSpacePos != -1);

        if (isSucceeded)
        {
            cmd = input.Substring(0, firstSpacePos);
            param = input.Substring(firstSpacePos + 1);
        }
        else
        {
            cmd = input;
            param = string.Empty;
        }

        return isSucceeded;
    }

    private bool GetCommand(string input, out string cmd)
    {
        // Returns whether the input is non-empty, and sets cmd to the text before the first space,
        // or to the whole input.
        bool isHasCommand = input.Length > 0;

        int firstSpacePos = input.IndexOf(" ");

        if (firstSpacePos != -1)
        {
            cmd = input.Substring(0, firstSpacePos);
        }
        else
        {
            cmd = input;
        }

        return isHasCommand;
    }

    private void ProcessChatCommand(string command, string argumentsString)
    {
        string user, text;

        // "w" and "msg" are handled here as whispers. The argument is split again, so "bob hi
        // there" sends "hi there" to bob. With no text after the user the split fails and the
        // syntax hint is shown.
        if (command == "w" || command == "msg")
        {
            if (SplitCommandParam(argumentsString, out user, out text))
            {
                SendText(user, text);
            }
            else
            {
                LogDebugMessage(FastConcatUtility.FastConcat(command, ": syntax <user> <text>"));
            }
        }
        else
        {
            CustomClasses.ChatCommands.ChatCommand chatCommand;

            if (chatCommands.TryGetChatCommand(command, out chatCommand))
            {
                // Other commands get their arguments split on whitespace, and are looked up in the
                // registry.
                string[] args = argumentsString.Split();
                chatCommand.Execute(args);
            }
            else
            {
                LogDebugMessage(FastConcatUtility.FastConcat(command, ": unrecognised command"));
            }
        }
    }

    internal int numberFriendChatRooms
    {
        get
        {
            // Counts all friend chats, including any beyond the three that have pages.
            return _friendChats.Count;
        }
    }

    /// <summary>
    /// One friend chat: its own log and room, keyed by partner name. Equality and hash both use the
    /// name only.
    /// </summary>
    private class FriendChatContainer
    {
        public ChatLog _chatLog;
        public ChatRoomController _roomController;

        public string _name;

        public FriendChatContainer(string name, ChatRoomController roomController)
        {
            _chatLog = new ChatLog();
            _roomController = roomController;
            _name = name;
        }

        public override bool Equals(object obj)
        {
            FriendChatContainer otherContainer = obj as FriendChatContainer;
            return otherContainer != null && otherContainer._name == this._name;
        }

        public override int GetHashCode()
        {
            return this._name.GetHashCode();
        }
    }

    /// <summary>
    /// The lobby base name is passed to the room-name generator, which adds the language part.
    /// </summary>
    private static readonly string _roomNameMothership = "Lobby";
    private static readonly string _roomNameSimulationPrefix = "Battle.";
    private static readonly string _roomNameSimulationTeamPrefix = "Battle.Team.";

    private const string REFRESH_PLAYER_MESSAGE_TYPE = "RefreshPlayer";
    private const string _chatMessageType = "Chat";
    private const string _chatErrorMessageType = "ChatError";
    private const string _muteMessageType = "Mute";
    private const string _ignoreMessageType = "Ignore";
    private const string _devTestMessageType = "DevTest";
    private const string _suspendMessageType = "Suspend";
    private const string _warnMessageType = "Warn";
    private const string _acknowldgeWarning = "AckWarn";
    private const string _userFlagsMessageType = "UserFlags";
    private const string _sendClientWarning = "QueueWarningDialog";

    private const string _userFlagModerator = "MOD";
    private const string _userFlagAdmin = "ADM";
    private const string _userFlagDeveloper = "DEV";
    /// <summary>
    /// SendText and ProcessRoomMessage compare flags against these exact strings. Only
    /// ProcessUserFlagsMessage upper-cases first.
    /// </summary>
    private const string _userFlagRanked = "T_";

    /// <summary>
    /// Maps each room type to the widget tab that shows it. All three world rooms share the Global
    /// tab, and Friend defaults to page 1.
    /// </summary>
    private static Dictionary<ChatRoomType, HUDChatWidget.ChatType> _chatTypeDict = new Dictionary<ChatRoomType, HUDChatWidget.ChatType>()
    {
        {ChatRoomType.Mothership, HUDChatWidget.ChatType.Global},
        {ChatRoomType.Simulation, HUDChatWidget.ChatType.Global},
        {ChatRoomType.SimulationTeam, HUDChatWidget.ChatType.Global},
        {ChatRoomType.Platoon, HUDChatWidget.ChatType.Platoon},
        {ChatRoomType.Friend, HUDChatWidget.ChatType.Friend1},
    };

    /// <summary>
    /// Holds one controller per room type, with no friend rooms. Its count is what
    /// allRoomsConnected compares against.
    /// </summary>
    private Dictionary<ChatRoomType, ChatRoomController> _roomControllers = new Dictionary<ChatRoomType, ChatRoomController>();
    private Dictionary<ChatRoomType, ChatLog> _chatLogs = new Dictionary<ChatRoomType, ChatLog>();
    
    private bool _chatEnabled = true;

    //List containing index as friend page and custom chatper structure containing important info
    private List<FriendChatContainer> _friendChats = new List<FriendChatContainer>();

    /// <summary>
    /// Both start as empty delegates, so they can be invoked without null checks.
    /// </summary>
    internal Action<HUDChatWidget.ChatType> OnCycleChanged = delegate(HUDChatWidget.ChatType chatType) { };
    internal Action<HUDChatWidget.ChatType> OnNewMessage = delegate(HUDChatWidget.ChatType chatType) { };
 
    private ChatRoomType _currentChatLogType;

    private ChatControllerMode _controllerMode;

    private ChatRoomType _currentSendRoomType;
    private ChatRoomType _currentWhisperRoomType;

    private HUDChatWidget _widget;

    /// <summary>
    /// Static, so own flags are shared by every controller instance and kept when a new one is
    /// created.
    /// </summary>
    private static List<string> _myUserFlags = new List<string>();

    /// <summary>
    /// Counts connect reports minus disconnect reports, never below zero.
    /// </summary>
    private int _numRoomsConnected = 0;

    /// <summary>
    /// Selected friend page, meaningful while _currentSendRoomType is Friend. Valid values are 0 to
    /// 2 and below _friendChats.Count.
    /// </summary>
    private int _friendChatIndex = 0; //for the friends array list

    [Svelto.IoC.Inject(true)]
    internal ChatSettings chatSettings { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal ChatWarningDialogue chatWarningDialogue { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal CustomClasses.ChatCommands.ChatCommandRegistry chatCommands { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal Svelto.ServiceLayer.IServiceRequestFactory serviceRequestFactory { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal SocialServiceLayer.ISocialRequestFactory socialRequestFactory { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal IDispatchWorldSwitching worldSwitch { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal ProfanityFilter profanityFilter { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal GUIInputController guiInputController { private get; set; }

    [Svelto.IoC.Inject(true)]
    internal IgnoreList ignoreList { private get; set; }

    private void SetToFriendPage(int index)
    {
        // Ignores pages that have no friend. For example, with 2 friends, index 2 leaves
        // everything unchanged.
        if (index < UnityEngine.Mathf.Min(_friendChats.Count, 3))
        {
            _friendChatIndex = index;
            _currentSendRoomType = ChatRoomType.Friend;
            _currentChatLogType = ChatRoomType.Friend;
        }
    }

    public void JoinFriendChat(string partnerName, string roomName, bool autoShow)
    {
        int chatIndex = _friendChats.FindIndex((chatContainer) =>
        {
            // Matches by exact partner name.
            return chatContainer._name == partnerName;
        });

        if (chatIndex == -1)
        {
            FriendChatContainer container = new FriendChatContainer(partnerName, new ChatRoomController(this, ChatRoomType.Friend, chatSettings.GetLanguage(), roomName, true));
            // A new chat goes to the front and becomes page 1, and every older chat shifts down
            // one index.
            _friendChats.Insert(0, container);
            container._roomController.Connect();
        }
        else
        {
            // An existing chat also moves to the front, so it takes page 1.
            if (chatIndex != 0)
            {
                FriendChatContainer chatContainer = _friendChats[chatIndex];
                _friendChats.RemoveAt(chatIndex);
                _friendChats.Insert(0, chatContainer);
            }
        }

        UpdateEnabledToggles();

        if (autoShow)
        {
            // With autoShow, the view switches to page 1, which now holds this partner.
            _friendChatIndex = 0;
            _currentSendRoomType = _currentChatLogType = ChatRoomType.Friend;
            FireChangedEvent();
            // Uses _widget without a null check when autoShow is set.
            _widget.SetWidgetToggle(HUDChatWidget.ChatType.Friend1);
        }
    }

    public void LeaveFriendChat(string partnerName)
    {
        int chatIndex = _friendChats.FindIndex((chatContainer) =>
        {
            return chatContainer._name == partnerName;
        });

        if (chatIndex != -1)
        {
            _friendChats[chatIndex]._roomController.Disconnect(true);
            _friendChats.RemoveAt(chatIndex);
            // If the page being viewed was removed, the view falls back to the Global tab, lobby
            // first, then battle.
            if(_currentSendRoomType == ChatRoomType.Friend && _friendChatIndex == chatIndex)
            {
                if (_roomControllers.ContainsKey(ChatRoomType.Mothership))
                {
                    _currentSendRoomType = ChatRoomType.Mothership;
                    _currentChatLogType = ChatRoomType.Mothership;
                }
                else if (_roomControllers.ContainsKey(ChatRoomType.Simulation))
                {
                    _currentSendRoomType = ChatRoomType.Simulation;
                    _currentChatLogType = ChatRoomType.Simulation;
                }
                FireChangedEvent();
                _widget.SetWidgetToggle(HUDChatWidget.ChatType.Global);
            }
            else if (chatIndex < _friendChatIndex)
            {
                --_friendChatIndex;
            }
        }

        UpdateEnabledToggles();
    }

    public string GetFriendLabelString(int chatIndex)
    {
        if(chatIndex < _friendChats.Count)
        {
            // Shows the first two letters of the partner's name on the page label.
            return _friendChats[chatIndex]._name.Substring(0, 2);
        }
        // Empty pages get a 1-based number, for example index 1 with one friend gives "2".
        return (chatIndex + 1).ToString();
    }

    private void ProcessRoomMessage(ChatRoomType roomType, string sender, string text, ChatColour colour, List<string> senderUserFlags, bool isLocal, bool isEnemy = false)
    {
        // Angle brackets are always stripped, whoever the sender is.
        RemoveAngleBrackets(ref text);

        if (!CanColourText(senderUserFlags))
        {
            RemoveColourFormatter(ref text);
        }

        ChatLog.Line line = new ChatLog.Line();
        line._source = roomType;
        line._sender = sender;
        line._colour = colour;
        line._time = UnityEngine.Time.unscaledTime;
        line._text = text;
        line._senderIsModerator = senderUserFlags.Contains(_userFlagModerator);
        line._senderIsDeveloper = senderUserFlags.Contains(_userFlagDeveloper);
        line._senderIsAdmin = senderUserFlags.Contains(_userFlagAdmin);
        // The ranked flag is an exact match on "T_". When it is present, the last flag is taken as
        // the rank number.
        line._senderIsRanked = senderUserFlags.Contains(_userFlagRanked);
        line._isLocalMsg = isLocal;
        line._tags = senderUserFlags;
        line.isEnemy = isEnemy;

        if (line._senderIsRanked)
        {
            line._rank = senderUserFlags[senderUserFlags.Count-1];
            // The last flag is parsed as an unsigned integer to get the tier label. For example,
            // flags "T_ 4" give rank "4".
            line._prettyTier = Mothership.RobotTier.GetRobotTierString(Convert.ToUInt32(senderUserFlags[senderUserFlags.Count - 1]));

        }

        int friendIndex = -1;

        // Battle and battle-team lines share the Simulation log.
        if ((roomType == ChatRoomType.Simulation || roomType == ChatRoomType.SimulationTeam) && _chatLogs.ContainsKey(ChatRoomType.Simulation))
        {
            AddLineToChat(_chatLogs[ChatRoomType.Simulation], line);
        }
        else if (roomType == ChatRoomType.Mothership && _chatLogs.ContainsKey(ChatRoomType.Mothership))
        {
            AddLineToChat(_chatLogs[ChatRoomType.Mothership], line);
        }
        else if (roomType == ChatRoomType.Platoon && _chatLogs.ContainsKey(ChatRoomType.Platoon))
        {
            AddLineToChat(_chatLogs[ChatRoomType.Platoon], line);
        }
        else if(roomType == ChatRoomType.Friend)
        {
            // Friend lines are filed by sender name. This finds the partner's chat for incoming
            // lines.
            friendIndex = _friendChats.FindIndex((chatContainer) =>
            {
                return chatContainer._name == sender;
            });

            if (friendIndex != -1)
            {
                AddLineToChat(_friendChats[friendIndex]._chatLog, line);
                // A chat beyond the three pages moves to the front so its message can be seen, and
                // is then treated as page 1.
                if(friendIndex > 2)
                {
                    FriendChatContainer chatContainer = _friendChats[friendIndex];
                    _friendChats.RemoveAt(friendIndex);
                    _friendChats.Insert(0, chatContainer);
                    friendIndex = 0;
                }
            }
            else
            {
                // A sender with no chat of its own, such as our own echoed line, goes into the
                // current friend page's log.
                AddLineToChat(_friendChats[_friendChatIndex]._chatLog, line);
            }
        }
        else
        {
            // Any other room type is written into every shared log.
            foreach (ChatLog log in _chatLogs.Values)
            {
                AddLineToChat(log, line);
            }
        }

        // Signals a new message for another tab when the line's tab differs from the one shown.
        // For friend lines, it signals when the line's page is not the current page.
        if (roomType != ChatRoomType.Friend && _chatTypeDict[roomType] != _chatTypeDict[_currentChatLogType])
        {
            OnNewMessage(_chatTypeDict[roomType]);
        }
        else if (friendIndex > -1 && friendIndex != _friendChatIndex)
        {
            switch(friendIndex)
            {
                case 0:
                    OnNewMessage(HUDChatWidget.ChatType.Friend1);
                    break;
                case 1:
                    OnNewMessage(HUDChatWidget.ChatType.Friend2);
                    break;
                case 2:
                    OnNewMessage(HUDChatWidget.ChatType.Friend3);
                    break;
            }
        }

        PaintAllWidgets();
        
        // Only remote lines play a sound. The enemy or same-team sound follows isEnemy.
        if (isLocal == false && PlayChatSounds == true)
        {
            if(isEnemy)
            {
                Fabric.EventManager.Instance.PostEvent("GUI_Chat_Message_Received_EnemyTeam");
            }
            else
            {
                Fabric.EventManager.Instance.PostEvent("GUI_Chat_Message_Received_SameTeam");
            }
        }
	}

    private void AddLineToChat(ChatLog log, ChatLog.Line line)
    {
        // Each log holds at most 8 lines, newest at index 0. At 8 lines the oldest, at the end, is
        // dropped before inserting, so the count stays 8.
        if (log._lines.Count == 8)
        {
            log._lines.RemoveAt(log._lines.Count - 1);
        }

        log._lines.Insert(0, line);
    }

    public void JoinPlatoon(string platoonId)
    {
        // Rejoins only when not in a platoon room, or when the room name differs, for example
        // "platoonChat" plus a new id.
        if (_roomControllers.ContainsKey(ChatRoomType.Platoon) == false || _roomControllers[ChatRoomType.Platoon].GetRoomName() != "platoonChat" + platoonId)
        {
            JoinChatRoom(ChatRoomType.Platoon, "platoonChat" + platoonId, true);
        }
    }

    public void LeavePlatoon()
    {
        // Cycles away from the platoon first, so the send room no longer points at the room about
        // to be removed.
        if (_currentSendRoomType == ChatRoomType.Platoon)
        {
            CycleChatMode();
        }

        if (_roomControllers.ContainsKey(ChatRoomType.Platoon))
        {
            _roomControllers[ChatRoomType.Platoon].Disconnect(true);
            _roomControllers.Remove(ChatRoomType.Platoon);
        }
    }

    public void GetPlatoonData(Action<Platoon> onGetData)
    {
        // Requests platoon data. The answer goes to onGetData, and errors go to the standard error
        // window.
        socialRequestFactory.
            Create<SocialServiceLayer.IGetPlatoonDataRequest>()
            .SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<Platoon>(onGetData, ErrorWindow.ShowStandardErrorWindow))
            .Execute();
    }

    public event Action<Platoon> onPlatoonUpdate;

    public void PlatoonUpdate(Platoon platoon)
    {
        // Raises the event only when it has subscribers.
        if (onPlatoonUpdate != null)
        {
            onPlatoonUpdate(platoon);
        }
    }

    internal int numberChatRooms
    {
        get
        {
            return _roomControllers.Count;
        }
    }

    internal bool allRoomsConnected
    {
        get
        {
            // Uses <= rather than ==, so extra connect reports, such as from friend rooms, still
            // count as all connected. With no rooms this is true.
            return numberChatRooms <= _numRoomsConnected;
        }
    }
}
