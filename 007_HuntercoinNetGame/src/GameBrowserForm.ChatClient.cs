/*
 * Connects the game client to an embedded browser page in both directions. Outbound methods
 * serialize settings, grids, player data and chat events to JSON and pass them to page functions
 * through CallFunction. Most of them wrap the call in try/catch and log the failure instead of
 * rethrowing. InitializeChatClient builds the ChatClient from GameSettings and attaches handlers
 * that keep GamePlayerManager in step with chat users, push room and user lists to the page, and
 * answer private-message commands. The handlers and the public chat accessors read the shared
 * chatClient field without a null check, so InitializeChatClient must run before any of them.
 */
using System;
using System.Linq;
using Awesomium.Core;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Client;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;
using Hunter = HuntercoinNetGame.Entity.Hunter;

public sealed partial class GameBrowserForm : BaseWebForm, IEventHandler<CountdownStartedEvent>, IEventHandler<CountdownEndedEvent>, IEventHandler<GameStatusEvent>, IEventHandler<SnapshotAppliedEvent>, IEventHandler<HunterChatMessageEvent>, IEventHandler<PlayerEvent>, IEventHandler<HunterQueueChangedEvent>, IEventHandler<HunterKilledEvent>, IEventHandler<PlayerKilledEvent>, IEventHandler<FriendlyHunterKilledEvent>, IEventHandler<FriendlyPlayerKilledEvent>, IEventHandler<SelectedHunterChangedEvent>, IEventHandler
{
	/// <summary>
	/// Calls a page function with one string-table argument; any exception from the browser call is
	/// logged and swallowed, so callers never see it.
	/// </summary>
	public void ConnectChat()
	{
		try
		{
			CallFunction(StringTable.Get(-1916519077), StringTable.Get(-1916519761));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916519759), e);
		}
	}

	public void SendSessionSettings(string title, bool isEnabled, float scale, bool isVisible, string tag, bool isDefault)
	{
		try
		{
			// The first payload argument is JsonConvert.SerializeObject(null), the literal "null".
			// The second is an object whose property names become the JSON keys, e.g.
			// {"title":"x","isEnabled":true,"scale":1.5,...}.
			CallFunction(
				StringTable.Get(-1916518706),
				StringTable.Get(-1916520101),
				JsonConvert.SerializeObject(null),
				JsonConvert.SerializeObject(new { title, isEnabled, scale, isVisible, tag, isDefault }));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916519759), e);
		}
	}

	public void RequestGuiSettings()
	{
		try
		{
			CallFunction(StringTable.Get(-1916518431), StringTable.Get(-1916520067));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916520181), e);
		}
	}

	public void SendSettings(string error)
	{
		try
		{
			// GameSettings is passed by ref into LoadFromSettings. The error string is attached
			// afterwards so the page receives settings and error in one JSON object.
			DTOGameSettings config = new DTOGameSettings().LoadFromSettings(ref GameHost.GameSettings);
			config.error = error;
			CallFunction(
				StringTable.Get(-1916520175),
				StringTable.Get(-1916532323),
				JsonConvert.SerializeObject(config));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916520138), e);
		}
	}

	public void SendKeyValue(string key, string value)
	{
		try
		{
			// Sends {"key":...,"value":...}; SendKeyValueUpdate below sends the same shape and
			// differs only in the page function and the log message.
			CallFunction(
				StringTable.Get(-1916518431),
				StringTable.Get(-1916519971),
				JsonConvert.SerializeObject(new { key, value }));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916519958), e);
		}
	}

	public void SendKeyValueUpdate(string key, string value)
	{
		try
		{
			CallFunction(
				StringTable.Get(-1916518431),
				StringTable.Get(-1916519945),
				JsonConvert.SerializeObject(new { key, value }));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916520034), e);
		}
	}

	public void RequestPlayerList()
	{
		try
		{
			CallFunction(StringTable.Get(-1916518431), StringTable.Get(-1916520027));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916520014), e);
		}
	}

	public void SendDataGrid(DataGridConfiguration configuration)
	{
		try
		{
			// Columns is a lazy Select that runs inside SerializeObject, so an exception from a
			// column getter is thrown there and caught below. cssClass is set only when the column
			// has a non-empty Name and HasClass is true; otherwise it serializes as JSON null.
			CallFunction(
				StringTable.Get(-1916518431),
				StringTable.Get(-1916520353),
				JsonConvert.SerializeObject(new
				{
					title = configuration.Title,
					description = configuration.Description,
					behaviourInstanceId = configuration.BehaviourInstanceId,
					tag = configuration.Tag,
					returnedField = configuration.ReturnedField,
					columns = configuration.Columns.Select(column => new
					{
						name = column.Name,
						label = column.Label,
						width = column.Width,
						sortable = column.Sortable,
						cssClass = !string.IsNullOrEmpty(column.Name) && column.HasClass ? string.Format(StringTable.Get(-1916523770), column.Name) : null
					}),
					data = configuration.Data
				}));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916520342), e);
		}
	}

	public void SendPathVisibilityMode(HuntercoinNetGame.Entity.ClientGameStatus.PathVisibilityMode status)
	{
		try
		{
			// The enum name is lowercased and inserted into a format string. The success log runs
			// only if CallFunction returned without throwing.
			CallFunction(StringTable.Get(-1916518431), StringTable.Get(-1916520331), string.Format(StringTable.Get(-1916520420), status.ToString().ToLower()));
			LogSuccess(StringTable.Get(-1916520432), StringTable.Get(-1916520393) + status.ToString(), null);
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916520209), e);
		}
	}

	public void LogPendingNameUpdate(PendingNameUpdate update)
	{
		// Not wrapped in try/catch, so exceptions from the update's getters reach the caller. The
		// third argument is chosen by HasValue().
		LogNotice(
			StringTable.Get(-1916520202),
			string.Format(StringTable.Get(-1916520298), update.GetName(), update.GetSource().value),
			update.HasValue() ? StringTable.Get(-1916532578) : StringTable.Get(-1916518472));
	}

	#region Chat

	public ChatClient GetChatClient()
	{
		return chatClient;
	}

	private void SetChatClient(ChatClient value)
	{
		chatClient = value;
	}

	public DateTime GetLastMessageTime()
	{
		return lastMessageTime;
	}

	public void SetLastMessageTime(DateTime value)
	{
		lastMessageTime = value;
	}

	public TimeSpan GetMessageInterval()
	{
		return messageInterval;
	}

	public void SetMessageInterval(TimeSpan value)
	{
		messageInterval = value;
	}

	private void InitializeChatClient()
	{
		// The last-message time starts at the current local time and the interval at three
		// seconds; both remain settable through the public setters.
		SetLastMessageTime(DateTime.Now);
		SetMessageInterval(TimeSpan.FromSeconds(3));

		// Server address, port, the chat folder path and the debug flag are all taken from
		// GameSettings at construction time.
		SetChatClient(new ChatClient(GameHost.GameSettings.ChatServerAddress, GameHost.GameSettings.ChatServerPort, AppFolders.GetFolderPath(AppFolders.Folders.Chat), GameHost.GameSettings.DebugEnabled));

		// AddPlayer is also called from the room-join handlers, so a user can be added more than
		// once; how repeats are treated is up to GamePlayerManager.
		GetChatClient().UserConnected += (sender, e) =>
		{
			GetGameStatus().GamePlayerManager.AddPlayer(e.User.Nick, e.User.Status.ToString());
		};

		GetChatClient().UserDisconnected += OnUserDisconnected;

		GetChatClient().LoggedIn += OnLoggedIn;

		GetChatClient().LoggedOut += OnLoggedOut;

		GetChatClient().RoomListReceived += OnRoomListReceived;

		GetChatClient().UserListReceived += PushChatUsers;

		GetChatClient().NewChatRoom += (sender, e) =>
		{
			// Room payloads here and in the join, leave and room-list handlers share the shape
			// {name, hasPassword, userCount}.
			CallFunction(StringTable.Get(-1916530895), StringTable.Get(-1916521030), JsonConvert.SerializeObject(new { name = e.ChatRoom.Name, hasPassword = e.ChatRoom.HasPassword, userCount = e.ChatRoom.UsersCount }));
		};

		GetChatClient().JoinedChatRoom += OnJoinedChatRoom;

		GetChatClient().LeftChatRoom += OnLeftChatRoom;

		GetChatClient().UserJoinedChatRoom += OnUserJoinedChatRoom;

		GetChatClient().UserLeftChatRoom += (sender, e) =>
		{
			// Sends the room's full current user list, in the same shape OnUserJoinedChatRoom
			// sends. Users with no GamePlayerManager entry get hasAccount false and a green
			// scoreColor. The manager entry is left in place; only OnUserDisconnected removes
			// players.
			CallFunction(StringTable.Get(-1916530895), StringTable.Get(-1916521155), JsonConvert.SerializeObject(e.ChatRoom.Name), JsonConvert.SerializeObject(
				from user in e.ChatRoom.GetUsers()
				let gamePlayer = GetGameStatus().GamePlayerManager.GetPlayer(user.Nick)
				select new
				{
					id = user.Nick,
					status = user.Status.ToString(),
					timezoneOffset = user.TimezoneOffset,
					hasAccount = gamePlayer != null && gamePlayer.GetIsVisible(),
					scoreColor = gamePlayer != null ? ColorExtensions.ToRgbHex(gamePlayer.GetTint(), false) : ColorExtensions.ToRgbHex(Color.Green, false)
				}));
			GetChatClient().LogChatRoomMessage(e.ChatRoom.Name, e.User.Nick, StringTable.Get(-1916521016));
		};

		GetChatClient().ChatRoomMessageReceived += (sender, e) =>
		{
			string target;
			TryShowHunterLabel(e.Message.MessageText, out target);

			// time is the local time of receipt, not of sending. isMe is an exact, case-sensitive
			// match between the sender and the configured UserName.
			CallFunction(
				StringTable.Get(-1916530895),
				StringTable.Get(-1916521382),
				JsonConvert.SerializeObject(new
				{
					sender = e.Message.Sender,
					time = DateTime.Now,
					message = FormatChatMessage(e.Message),
					isMe = e.Message.Sender == GameHost.GameSettings.UserName,
					room = e.ChatRoom.Name
				})
			);

			GetChatClient().LogChatRoomMessage(e.ChatRoom.Name, e.Message.Sender, e.Message.MessageText);

			// After forwarding, the page is queried. The alarm plays only if it returns a boolean
			// that is false; any non-boolean result, such as undefined, plays nothing.
			JSValue value = InvokeFunction(StringTable.Get(-1916530895), StringTable.Get(-1916521365));

			if (value.IsBoolean && !bool.Parse(value.ToString()))
			{
				GameHost.AlarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.ChatMessageReceived);
			}
		};

		GetChatClient().PrivateMessageReceived += OnPrivateMessageReceived;

		GetChatClient().UserBroadcastPlayer += OnUserBroadcastPlayer;

		GetChatClient().UserBroadcastPlayers += OnUserBroadcastPlayers;

		GetChatClient().LoginError += OnLoginError;

		GetChatClient().HunterChatMessageReceived += (sender, e) =>
		{
			try
			{
				// Messages naming a hunter that FindHunter cannot locate are dropped without a
				// log. Exceptions are logged so they do not escape into the chat client's event
				// dispatch.
				Hunter hunter = GetGameStatus().FindHunter(e.Message.HunterName);
				if (hunter != null)
				{
					ShowHunterLabel(hunter, e.Message.MessageText);
				}
			}
			catch (Exception exc)
			{
				GameHost.LogMessageException(StringTable.Get(-1916520580), exc);
			}
		};
	}

	private void OnLoginError(object sender, ChatClient.ErrorEventArgs e)
	{
		LogError(StringTable.Get(-1916520681), e.Error, null);
	}

	private void OnUserBroadcastPlayer(object sender, ChatClient.UserBroadcastPlayerEventArgs e)
	{
		LogSuccess(StringTable.Get(-1916520671), string.Format(StringTable.Get(-1916520512), e.User, e.Player), null);

		// Wraps the single player in a one-element array and passes true, while the full-list
		// handler passes false; what the flag changes is decided inside UpdateFriendlyPlayers.
		GetGameStatus().UpdateFriendlyPlayers(e.User, new[] { e.Player }, true);
	}

	private void OnUserBroadcastPlayers(object sender, ChatClient.UserBroadcastPlayersEventArgs e)
	{
		bool isOk;
		// A null Players array marks the user as not visible. An empty array still counts as
		// success, logged with a count of 0. In both cases the array, null or not, is passed on to
		// UpdateFriendlyPlayers.
		if (e.UserPlayers.Players != null)
		{
			LogSuccess(StringTable.Get(-1916520558), string.Format(StringTable.Get(-1916520526), e.UserPlayers.Nick, e.UserPlayers.Players.Length), null);
			isOk = true;
		}
		else
		{
			LogSuccess(StringTable.Get(-1916520941), string.Format(StringTable.Get(-1916520756), e.UserPlayers.Nick), null);
			isOk = false;
		}

		GetGameStatus().UpdateFriendlyPlayers(e.UserPlayers.Nick, e.UserPlayers.Players, false);

		// Visibility is updated and pushed only when GamePlayerManager already has an entry for
		// the nick; the page's hasAccount flag is read back from that visibility.
		LabelEntry player = GetGameStatus().GamePlayerManager.GetPlayer(e.UserPlayers.Nick);
		if (player != null)
		{
			player.SetVisible(isOk);
			SendPlayerStatus(player);
		}
	}

	private void SendPlayerStatus(LabelEntry player)
	{
		try
		{
			CallFunction(
				StringTable.Get(-1916530895),
				StringTable.Get(-1916520775),
				JsonConvert.SerializeObject(new
				{
					id = player.GetTitle(),
					hasAccount = player.GetIsVisible()
				}));
		}
		catch (Exception e)
		{
			GameHost.LogMessageException(StringTable.Get(-1916521131), e);
		}
	}

	private void OnPrivateMessageReceived(object sender, ChatClient.PrivateMessageReceivedEventArgs e)
	{
		try
		{
			// Commands are matched after ToLowerInvariant against string-table entries. Text that
			// matches no command gets no reply. Each reply is sent privately to the original
			// sender.
			string command = e.Message.MessageText.ToLowerInvariant();
			if (command == StringTable.Get(-1916521118))
			{
				GetChatClient().SendPrivateMessage(e.Message.Sender, new ChatMessage(JsonConvert.SerializeObject(new { status = GameHost.DaemonHost.GetState().ToString() })));
			}
			else if (command == StringTable.Get(-1916521097))
			{
				GetChatClient().SendPrivateMessage(e.Message.Sender, new ChatMessage(JsonConvert.SerializeObject(GetGameStatus().MyTroopsManager.GetUserPlayers().Select(player => new { hunter = player.Player.Name }), Formatting.Indented)));
			}
			else if (command == StringTable.Get(-1916521211))
			{
				// Keeps only players that have a pending transaction or at least one item in
				// Queued state. For each kept player it lists every path via BuildPathInfo and
				// every marker with its state, not just the queued ones.
				GetChatClient().SendPrivateMessage(e.Message.Sender, new ChatMessage(JsonConvert.SerializeObject(GetGameStatus().MyTroopsManager.GetUserPlayers().Where(player => player.Player.HasPendingTransaction || player.QueuedUpdates.GetAllItems().Exists(item => item.state == MapItemCollection.ItemState.Queued)).Select(player => new
				{
					hunter = player.Player.Name,
					isTransaction = player.Player.HasPendingTransaction,
					paths = player.QueuedUpdates.GetPaths().Select(BuildPathInfo),
					queued = player.QueuedUpdates.GetMarkers().Select(marker => new
					{
						update = marker.GetFullName(),
						status = marker.state.ToString()
					})
				}), Formatting.Indented)));
			}
			else if (command == StringTable.Get(-1916521191))
			{
				GetChatClient().SendPrivateMessage(e.Message.Sender, new ChatMessage(DateTime.Now.ToString()));
			}
			else if (command == StringTable.Get(-1916521172))
			{
				// Produces one entry per hunter across all user players. behaviours is null when
				// BotManager has no hunter with that full name.
				GetChatClient().SendPrivateMessage(e.Message.Sender, new ChatMessage(JsonConvert.SerializeObject(
					from player in GetGameStatus().MyTroopsManager.GetUserPlayers()
					from hunter in player.UserHunters
					let myHunter = GetGameStatus().BotManager.FindMyHunter(hunter.Hunter.FullName)
					select new
					{
						hunter = hunter.Hunter.FullName,
						behaviours = myHunter == null ? null : myHunter.Behaviours.Select(behaviour => new
						{
							name = behaviour.Name,
							configurationReferenceName = behaviour.ConfigurationReferenceName
						})
					})));
			}
		}
		catch (Exception ex)
		{
			GameHost.LogException(ex);
		}
	}

	private void OnUserJoinedChatRoom(object sender, ChatClient.UserJoinedChatRoomEventArgs e)
	{
		GetGameStatus().GamePlayerManager.AddPlayer(e.User.Nick, e.User.Status.ToString());

		// Runs after AddPlayer, so the joining user's own GetPlayer lookup finds an entry and
		// takes that player's tint and visibility.
		CallFunction(StringTable.Get(-1916530895), StringTable.Get(-1916521155), JsonConvert.SerializeObject(e.ChatRoom.Name), JsonConvert.SerializeObject(
			from user in e.ChatRoom.GetUsers()
			let gamePlayer = GetGameStatus().GamePlayerManager.GetPlayer(user.Nick)
			select new
			{
				id = user.Nick,
				status = user.Status.ToString(),
				timezoneOffset = user.TimezoneOffset,
				hasAccount = gamePlayer != null && gamePlayer.GetIsVisible(),
				scoreColor = gamePlayer != null ? ColorExtensions.ToRgbHex(gamePlayer.GetTint(), false) : ColorExtensions.ToRgbHex(Color.Green, false)
			}));
		GetChatClient().LogChatRoomMessage(e.ChatRoom.Name, e.User.Nick, StringTable.Get(-1916521001));
	}

	private void OnLeftChatRoom(object sender, ChatClient.LeftChatRoomEventArgs e)
	{
		// The page is told only if the client's ChatRooms still has a room with the same name; the
		// payload itself is built from the event's room.
		var room = GetChatClient().ChatRooms.FirstOrDefault(x => x.Name == e.ChatRoom.Name);
		if (room != null)
		{
			CallFunction(StringTable.Get(-1916530895), StringTable.Get(-1916520968), JsonConvert.SerializeObject(new { name = e.ChatRoom.Name, hasPassword = e.ChatRoom.HasPassword, userCount = e.ChatRoom.UsersCount }));
		}
	}

	private void OnJoinedChatRoom(object sender, ChatClient.JoinedChatRoomEventArgs e)
	{
		// Every user already in the room is registered with GamePlayerManager before the page is
		// notified of the join.
		foreach (var user in e.ChatRoom.GetUsers())
		{
			GetGameStatus().GamePlayerManager.AddPlayer(user.Nick, user.Status.ToString());
		}

		CallFunction(StringTable.Get(-1916530895), StringTable.Get(-1916521087), JsonConvert.SerializeObject(new { name = e.ChatRoom.Name, hasPassword = e.ChatRoom.HasPassword, userCount = e.ChatRoom.UsersCount }));
	}

	private void OnRoomListReceived(object sender, ChatClient.GetRoomListEventArgs e)
	{
		CallFunction(StringTable.Get(-1916530895), StringTable.Get(-1916521041), JsonConvert.SerializeObject(e.ChatRooms.Select(p => new
		{
			name = p.Name,
			hasPassword = p.HasPassword,
			userCount = p.UsersCount
		})));
	}

	private void OnUserDisconnected(object sender, ChatClient.UserDisconnectedEventArgs e)
	{
		// The player is removed first. DisconnectState then carries this form and the event args
		// so RemoveUserAndNotify can handle each room in turn.
		GetGameStatus().GamePlayerManager.RemovePlayer(e.Nick, StringTable.Get(-1916521404));
		DisconnectState state = new DisconnectState();
		state.Host = this;
		state.DisconnectArgs = e;
		GetChatClient().ChatRooms.ForEach(state.RemoveUserAndNotify);
	}

	/// <summary>
	/// Login handling has two paths: the first login joins a fixed room, and any later login
	/// rejoins rooms from the client's room list.
	/// </summary>
	private void OnLoggedIn(object sender, EventArgs e)
	{
		LogSuccess(StringTable.Get(-1916521352), StringTable.Get(-1916521462), null);

		// isFirstLogin is cleared after the first join, so every later login, for example after a
		// reconnect, goes through the rejoin path below.
		if (isFirstLogin)
		{
			GetChatClient().JoinChatRoom(StringTable.Get(-1916521430), null);
			isFirstLogin = false;
			return;
		}

		// Rejoins every connected room other than the active one, each in its own try so one
		// failed join does not stop the rest. The active room is then joined last.
		RoomJoinState joinState = new RoomJoinState();
		joinState.RoomName = GetChatClient().ActiveRoomName;
		foreach (var room in GetChatClient().ChatRooms.Where(p => p.IsUserConnected).Where(joinState.IsOtherRoom))
		{
			if (room.IsUserConnected)
			{
				try
				{
					GetChatClient().JoinChatRoom(room.Name, room.Password);
				}
				catch (Exception e1)
				{
					GameHost.LogMessageException(StringTable.Get(-1916521420), e1);
				}
			}
		}

		// If no room satisfies IsNamedRoom, chatRoomToActivate is null; the resulting
		// NullReferenceException is caught and logged by the handler below.
		var chatRoomToActivate = GetChatClient().ChatRooms.FirstOrDefault(joinState.IsNamedRoom);
		try
		{
			GetChatClient().JoinChatRoom(chatRoomToActivate.Name, chatRoomToActivate.Password);
		}
		catch (Exception e1)
		{
			GameHost.LogMessageException(StringTable.Get(-1916521420), e1);
		}
	}

	/// <summary>
	/// Only logs a notice; isFirstLogin is left as it is, so the next login takes the rejoin path.
	/// </summary>
	private void OnLoggedOut(object sender, EventArgs e)
	{
		LogNotice(StringTable.Get(-1916521352), StringTable.Get(-1916521279), null);
	}

	#endregion
}
