/*
 * Connects game state with the embedded Awesomium chat page. Handlers called from page JavaScript
 * (opacity, joining and opening rooms, user colours) read the chat client and game status, then
 * push JSON back through CallFunction. Outgoing text is checked against a send interval, the
 * hunter-order pattern and the command pattern. Incoming text is HTML-encoded, and its room,
 * hunter, help and command references become in-page links, which HandleBeginNavigation keeps
 * inside the app scheme. Hunter labels go through a separate label view on the UI context, and
 * subscribed game events become log entries, troop and player-list refreshes, and the running
 * flag.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Awesomium.Core;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Client;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;
using Color = Microsoft.Xna.Framework.Color;

public sealed partial class GameBrowserForm : BaseWebForm, IEventHandler<CountdownStartedEvent>, IEventHandler<CountdownEndedEvent>, IEventHandler<GameStatusEvent>, IEventHandler<SnapshotAppliedEvent>, IEventHandler<HunterChatMessageEvent>, IEventHandler<PlayerEvent>, IEventHandler<HunterQueueChangedEvent>, IEventHandler<HunterKilledEvent>, IEventHandler<PlayerKilledEvent>, IEventHandler<FriendlyHunterKilledEvent>, IEventHandler<FriendlyPlayerKilledEvent>, IEventHandler<SelectedHunterChangedEvent>, IEventHandler
{
	/// <summary>
	/// Pairs each listed chat user with the game player of the same nick and sends the room name
	/// plus one JSON row per user to the page's addRoom function; users with no game player get
	/// green and dead set to false.
	/// </summary>
	private void PushChatUsers(object sender, ChatClient.GetUserListEventArgs e)
	{
		CallFunction(StringTable.Get(-1916530895), "addRoom", new string[] {
			JsonConvert.SerializeObject(e.ChatRoom.Name),
			JsonConvert.SerializeObject(e.Users.Select(p => new
			{
				user = p,
				gamePlayer = GetGameStatus().GamePlayerManager.GetPlayer(p.Nick)
			}).Select(t => new
			{
				nick = t.user.Nick,
				status = t.user.Status.ToString(),
				timezone = t.user.TimezoneOffset,
				dead = t.gamePlayer == null ? false : t.gamePlayer.GetIsVisible(),	// Still can be null because some users are not hunters.
				color = t.gamePlayer == null ? ColorExtensions.ToRgbHex(Color.Green, false) : ColorExtensions.ToRgbHex(t.gamePlayer.GetTint(), false),
			})),
		});
	}

	/// <summary>
	/// Checks in a fixed order and stops at the first failure: the send interval, then a hunter
	/// order naming a hunter outside your own troops, then a command the daemon reports
	/// unavailable. For example, with a 5 second interval and a last message 3 seconds ago, the
	/// text is rejected before any pattern runs.
	/// </summary>
	private bool TryCheckMessage(string message, out string error)
	{
		error = null;
		var basic = controlCharPattern.Replace(message, string.Empty);
		if(DateTime.Now - this.GetLastMessageTime() < GetMessageInterval())
		{
			error = string.Format("You are limited to sending one message every {0} seconds.", GetMessageInterval().TotalSeconds);
			return false;
		}
		Match match = hunterOrderPattern.Match(message);
		if(match.Success)
		{
			string text = match.Groups[StringTable.Get(-1916521289)].Value;
			// A name without "@" gets a suffix appended, so the troop lookup always uses the full
			// form.
			if(!text.Contains("@"))
			{
				text += StringTable.Get(-1916521654);
			}
			_ = match.Groups[StringTable.Get(-1916521661)].Value;
			UserHunter myTroopForName = this.GetGameStatus().MyTroopsManager.FindUserHunter(text);
			if (myTroopForName == null)
			{
				error = string.Format("That command applies to a hunter '{0}' who is not your troop.", text);
				return false;
			}
		}
		match = commandPattern.Match(message);
		if(match.Success && !GameHost.DaemonHost.IsCommandAvailable(match.Groups[1].Value, out error))
		{
			return false;
		}
		// When no command matched, error is still null and the message passes; when one matched
		// and was available, whatever IsCommandAvailable wrote to error decides the result.
		return error == null;
	}

	/// <summary>
	/// Unlike TryCheckMessage, this looks the hunter up among all hunters, not only your troops,
	/// and shows the order text as that hunter's label. Nothing here assigns error a non-null
	/// value, so it returns true.
	/// </summary>
	private bool TryShowHunterLabel(string message, out string error)
	{
		error = null;
		Match match = hunterOrderPattern.Match(message);
		if(match.Success)
		{
			string text = match.Groups[StringTable.Get(-1916521289)].Value;
			if(!text.Contains("@"))
			{
				text += StringTable.Get(-1916521654);
			}
			string order = match.Groups[StringTable.Get(-1916521661)].Value;
			Hunter hunter = GetGameStatus().FindHunter(text);
			if (hunter != null)
			{
				ShowHunterLabel(hunter, order);
			}
		}
		return error == null;
	}

	/// <summary>
	/// Control characters are stripped and the text HTML-encoded before any anchor is inserted, so
	/// the inserted anchors are the only markup. Each later pattern runs over the output of the
	/// earlier ones, and any exception turns the whole message into "ERROR: ".
	/// </summary>
	private string FormatChatMessage(ChatMessage message)
	{
		try
		{
			string result = controlCharPattern.Replace(message.MessageText, string.Empty);
			result = System.Net.WebUtility.HtmlEncode(result);
			result = hunterPattern.Replace(result, FormatHunterImageLink);
			result = chatRoomPattern.Replace(result, FormatChatRoomLink);
			result = helpTopicPattern.Replace(result, (Match x) =>
			{
				string text = x.Groups[1].Value;
				// The captured text keeps its first character in the link text but drops it from
				// the path.
				return string.Format("<a href=\"/help/{0}\">{1}</a>", text.Substring(1), text);
			});
			result = hunterInfoPattern.Replace(result, FormatHunterInfoLink);
			// A known hunter becomes a hunterinfo link built from the suffixed name; an unknown
			// one leaves the original text, and a failure removes the match entirely.
			result = hunterOrderPattern.Replace(result, (Match tag) =>
			{
				try
				{
					string key = tag.Groups[StringTable.Get(-1916521289)].Value;
					if(!key.Contains("@"))
					{
						key += StringTable.Get(-1916521654);
					}
					string order = tag.Groups[StringTable.Get(-1916521661)].Value;
					Hunter hunter = GetGameStatus().FindHunter(key);
					if(hunter != null)
					{
						return string.Format("<a href=\"/hunterinfo/{0}\">{0}</a>", key, order);
					}
					return tag.Value;
				}
				catch(Exception)
				{
					return string.Empty;
				}
			});
			result = commandPattern.Replace(result, FormatCommandLink);
			return result;
		}
		catch(Exception)
		{
			return "ERROR: ";
		}
	}

	/// <summary>
	/// Like the hunter image and hunter info formatters below, this drops the first captured
	/// character for the URL path and keeps the full text as the visible link.
	/// </summary>
	private string FormatChatRoomLink(Match match)
	{
		string value = match.Groups[1].Value;
		return string.Format("<a href=\"/chatroom/{0}\">{1}</a>", value.Substring(1), value);
	}

	private string FormatHunterImageLink(Match match)
	{
		string value = match.Groups[1].Value;
		return string.Format("<a href=\"/hunterimg/{0}\">{1}</a>", value.Substring(1), value);
	}

	private string FormatHunterInfoLink(Match match)
	{
		string value = match.Groups[1].Value;
		return string.Format("<a href=\"/hunterinfo/{0}\">{1}</a>", value.Substring(1), value);
	}

	/// <summary>
	/// An available command becomes a help link. Otherwise only group 1 replaces the match, so
	/// characters of the match outside that group are dropped.
	/// </summary>
	private string FormatCommandLink(Match match)
	{
		string value = match.Groups[1].Value;
		string text;
		if(GameHost.DaemonHost.IsCommandAvailable(value, out text))
		{
			return string.Format("<a href=\"/help/{0}\">{1}</a>", value, value);
		}
		return value;
	}

	internal void SetChatOpacity(object sender, JavascriptMethodEventArgs e)
	{
		// Result stays false unless both the parse and the settings write succeed.
		e.Result = false;
		try
		{
			// Parsing with the invariant culture makes "0.5" read the same in any locale; a
			// non-string argument throws here and is only logged.
			float num = float.Parse((string)e.Arguments[0], CultureInfo.InvariantCulture.NumberFormat);
			GameHost.GameSettings.ChatOpacity = num;
			e.Result = true;
		}
		catch(Exception ex)
		{
			GameHost.LogMessageException("Error: ", ex);
		}
	}

	/// <summary>
	/// Page arguments are room name then password. Once joined, the password is stored on the room
	/// entry if the room is listed. On failure the exception message goes back to the page as the
	/// result; on success the result is left unset.
	/// </summary>
	internal void HandleJoinChatRoom(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			string text = e.Arguments[0].ToString();
			string text2 = e.Arguments[1].ToString();
			this.GetChatClient().JoinChatRoom(text, text2);
			ClientChatRoom clientChatRoom = this.GetChatClient().ChatRooms.FirstOrDefault(p => p.Name == text);
			if(clientChatRoom != null)
			{
				clientChatRoom.Password = text2;
			}
		}
		catch(Exception ex)
		{
			e.Result = ex.Message;
		}
	}

	/// <summary>
	/// Sets the active room, then sends the page its stored messages and user rows through loadRoom
	/// as three JSON strings.
	/// </summary>
	internal void OnOpenChatRoom(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			GetChatClient().ActiveRoomName = null;
			string text = e.Arguments[0].ToString();
			GetChatClient().ActiveRoomName = text;

			var chats = string.Empty;
			var roomUsers = string.Empty;
			ClientChatRoom roomToOpen = this.GetChatClient().ChatRooms.FirstOrDefault(p => p.Name == text);
			if(roomToOpen != null)
			{
				ChatRoomContext roomContext = new ChatRoomContext();
				roomContext.RoomName = text;
				roomContext.Host = this;
				chats = JsonConvert.SerializeObject(roomToOpen.Messages.GetAll().Select(roomContext.ToMessage));

				roomUsers = JsonConvert.SerializeObject(roomToOpen.GetUsers().Select(id => new ChatUserContext<UserInfo, LabelEntry>(id, GetGameStatus().GamePlayerManager.GetPlayer(id.Nick))).Select(BuildChatUserRow));
			}
			else
			{
				// An unknown room sends an empty JSON array for both messages and users.
				chats = roomUsers = JsonConvert.SerializeObject(Enumerable.Empty<object>());
			}

			CallFunction(StringTable.Get(-1916530895), "loadRoom", new string[]{JsonConvert.SerializeObject(text),chats,roomUsers});
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("Failed to join chat room: ", ex);
		}
	}

	/// <summary>
	/// Page arguments are a nick and a hex colour; Target returning false means no such player,
	/// which is logged rather than thrown.
	/// </summary>
	private void OnSetUserColor(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			string text = e.Arguments[0].ToString();
			string text2 = e.Arguments[1].ToString();

			if (!this.GetGameStatus().GamePlayerManager.Target(text, ColorExtensions.ParseHexColor(text2)))
			{
				this.LogError(StringTable.Get(-1916522366), string.Format("User not found '{0}'", text), null);
			}
		}
		catch(Exception ex)
		{
			GameHost.LogMessageException("Failed to join chat room: ", ex);
		}
	}

	internal bool BroadcastToPlayers(string[] players)
	{
		this.GetChatClient().BroadcastPlayers(players);
		return true;
	}

	public WebView GetLabelView()
	{
		return this.labelView;
	}

	public void SetLabelView(WebView view)
	{
		this.labelView = view;
	}

	public BitmapSurface GetLabelSurface()
	{
		return this.labelSurface;
	}

	public void SetLabelSurface(BitmapSurface surface)
	{
		this.labelSurface = surface;
	}

	/// <summary>
	/// The web view is created later through a post to the UI context, so it does not exist yet
	/// when this returns.
	/// </summary>
	public void CreateLabelView(int width, int height)
	{
		LabelViewContext context = new LabelViewContext();
		context.Width = width;
		context.Height = height;
		context.Host = this;
		this.UiContext.Post(context.SetupWebView, null);
	}

	public void ShowHunterLabel(Hunter hunter, string label)
	{
		HunterLabelContext context = new HunterLabelContext();
		context.Hunter = hunter;
		context.Label = label;
		context.Owner = this;
		context.ImageBytes = null;
		// The label anchors toward the map centre: with a map 100 high and 100 wide, a hunter at y
		// 70, x 30 gets Top and Right.
		context.Vertical = ((context.Hunter.y > GameHost.MapController.GetMap().Height() / 2) ? HunterOverlayManager.VerticalAnchor.Top : HunterOverlayManager.VerticalAnchor.Bottom);
		context.Horizontal = ((context.Hunter.x > GameHost.MapController.GetMap().Width() / 2) ? HunterOverlayManager.HorizontalAnchor.Left : HunterOverlayManager.HorizontalAnchor.Right);
		// Send runs the capture synchronously on the UI context while syncLock is held.
		lock (this.syncLock)
		{
			this.UiContext.Send(context.CaptureAndDeliver, null);
		}
	}

	/// <summary>
	/// Trims a 4-bytes-per-pixel, row-major buffer to the bounding box of pixels with non-zero
	/// alpha and returns null when every pixel is transparent. Each later scan starts from bounds
	/// already found, because everything outside them is known transparent. For example, in a 10x10
	/// buffer opaque only at (3,2) and (5,6), the bounds are left 3, top 2, right 5 and bottom 6,
	/// giving a 3x5 texture.
	/// </summary>
	private Texture2D CropTexture(byte[] pixels, int width, int height)
	{
		int left = int.MaxValue;
		int right = int.MinValue;
		int top = int.MaxValue;
		int bottom = int.MinValue;
		bool found = false;
		for(int i = 0; i < width; i++)
		{
			bool columnFound = false;
			for(int j = 0; j < height; j++)
			{
				// Shift binds tighter than or and looser than plus, so this is ((i + j*width) <<
				// 2) | 3. The low two bits of the shifted value are zero, so this equals offset
				// plus 3, the alpha byte.
				byte alpha = pixels[i + j * width << 2 | 3];
				if(alpha != 0)
				{
					left = i;
					columnFound = true;
					found = true;
					break;
				}
			}
			if(columnFound)
			{
				break;
			}
		}
		if(!found)
		{
			return null;
		}
		for(int k = 0; k < height; k++)
		{
			bool rowFound = false;
			for(int l = left; l < width; l++)
			{
				byte alpha = pixels[l + k * width << 2 | 3];
				if(alpha != 0)
				{
					top = k;
					rowFound = true;
					break;
				}
			}
			if(rowFound)
			{
				break;
			}
		}
		for(int column = width - 1; column >= left; column--)
		{
			bool columnFound = false;
			for(int m = top; m < height; m++)
			{
				byte alpha = pixels[column + m * width << 2 | 3];
				if(alpha != 0)
				{
					right = column;
					columnFound = true;
					break;
				}
			}
			if(columnFound)
			{
				break;
			}
		}
		for(int row = height - 1; row >= top; row--)
		{
			bool rowFound = false;
			for(int n = left; n <= right; n++)
			{
				byte alpha = pixels[n + row * width << 2 | 3];
				if(alpha != 0)
				{
					bottom = row;
					rowFound = true;
					break;
				}
			}
			if(rowFound)
			{
				break;
			}
		}
		// right and bottom are the last opaque column and row, so both count.
		int croppedWidth = right - left + 1;
		int croppedHeight = bottom - top + 1;
		int targetRow = 0;
		byte[] array = new byte[croppedWidth * croppedHeight << 2];
		for(int sourceRow = top; sourceRow <= bottom; sourceRow++)
		{
			// Each row copies croppedWidth*4 bytes from source offset (left + row*width)*4 into
			// the packed target row.
			Buffer.BlockCopy(pixels, (left + sourceRow * width << 2), array, croppedWidth * targetRow << 2, croppedWidth << 2);
			targetRow++;
		}
		Texture2D texture2D = new Texture2D(base.GraphicsDevice, croppedWidth, croppedHeight, false, SurfaceFormat.Color);
		texture2D.SetData<byte>(array);
		return texture2D;
	}

	/// <summary>
	/// Selects the hunter's tile. For your own hunter it also becomes the troop selection and
	/// target. Its path is drawn thicker under the highlight tag, and an unknown name logs an error
	/// and returns false.
	/// </summary>
	public bool SelectHunter(string name)
	{
		Hunter hunter = this.GetGameStatus().FindHunter(name);
		if(hunter != null)
		{
			GameHost.WorldScreen.SelectTile(hunter.x, hunter.y, hunter, true);
			if(hunter.IsOwn)
			{
				this.GetGameStatus().MyTroopsManager.SelectHunter(hunter);
				this.UpdateSelectedTarget(hunter);
			}
			string tag = "hunter_highlight";
			PathVisualizer path = hunter.GetPath(GameHost.MapController.GetMap(), GameHost.WorldScreen.PathBuilder, null);
			if(path != null)
			{
				path.Thickness = 4f;
				path.Label = tag;
				GameHost.PathOverlay.AddPath(path);
			}
			return true;
		}
		this.LogError("Spectate", string.Format("Hunter '{0}' does not exist.", name), null);
		return false;
	}

	/// <summary>
	/// Marks the hunter as a target and refreshes targeted hunters; an unknown name logs an error
	/// and returns false.
	/// </summary>
	public bool TargetHunter(string name)
	{
		Hunter hunter = this.GetGameStatus().FindHunter(name);
		if(hunter != null)
		{
			this.GetGameStatus().SetAsTarget(hunter);
			this.UpdateTargetedHunters(true);
			return true;
		}
		this.LogError("Watch player", string.Format("Hunter '{0}' does not exist.", name), null);
		return false;
	}

	public void SelectTile(short x, short y)
	{
		// Cells run from 0 to the map's width and height less one. Coordinates outside them only
		// log an error and do not move the view.
		if(x >= 0 && x < GameHost.MapController.GetMap().Width() && y >= 0 && y < GameHost.MapController.GetMap().Height())
		{
			GameHost.WorldScreen.SelectTile(x, y, null, false);
			GameHost.WorldScreen.GetCamera().SetPosition(GameHost.MapController.GetMap().CellToPosition(x, y, true));
			return;
		}
		this.LogError("Invalid Map Coordinates", "Coordinates are either not numbers or are not within the map dimensions.", null);
	}

	public bool IsPointerOverPage()
	{
		// Reports false while the form is disabled, even if the pointer flag is set.
		return this.isPointerOverPage && base.Enabled;
	}

	private void SetPointerOverPage(bool value)
	{
		this.isPointerOverPage = value;
	}

	public ClientGameStatus GetGameStatus()
	{
		return this.gameStatus;
	}

	private void SetGameStatus(ClientGameStatus status)
	{
		this.gameStatus = status;
	}

	public bool IsGameRunning()
	{
		return this.gameRunning;
	}

	public void SetGameRunning(bool running)
	{
		this.gameRunning = running;
	}

	private void OnCoreShutdown(object sender, CoreShutdownEventArgs e)
	{
		// During shutdown this logs the core's exception or a debug note; any call outside
		// shutdown is logged as an error.
		if (GameHost.IsShuttingDown())
		{
			if (e.Exception != null)
			{
				GameHost.LogMessageException("Awesomium", e.Exception);
				return;
			}
			GameHost.LogDebug("Awesomium done.");
			return;
		}
		else
		{
			GameHost.LogException(new Exception("Awesomium exception handler invoked without being initialized"));
		}
	}

	public void Initialize()
	{
		base.Visible = false;
		// TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has no
		// synchronization context, so this must run on the UI thread.
		this.uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
		this.UiContext.Post(this.InitializeBrowser, null);
		this.LoadUrl(Utilities.ToUri("app://chat/chat.html"));
	}

	public override void OnCrashed(CrashedEventArgs e)
	{
		GameHost.LogExceptionWithReport(new Exception(string.Format("{0}", e.Status)), true);
		this.UiContext.Post(this.RefreshUserInterface, null);
	}

	public override void OnWebViewChanged(WebView view, bool success)
	{
		base.OnWebViewChanged(view, success);
		INavigationInterceptor navigationInterceptor = (INavigationInterceptor)view.GetService(typeof(INavigationInterceptor));
		// Removing before adding keeps a single subscription when the same view is reported more
		// than once.
		navigationInterceptor.BeginNavigation -= new BeginNavigationEventHandler(this.HandleBeginNavigation);
		navigationInterceptor.BeginNavigation += new BeginNavigationEventHandler(this.HandleBeginNavigation);
	}

	private void HandleBeginNavigation(object sender, NavigationEventArgs e)
	{
		// Only the "app" scheme of the chat page and its links may load inside the panel. Any other
		// navigation is cancelled. Of those, only http and https links are opened externally, and
		// the rest are dropped silently.
		if(e.Url.Scheme != "app")
		{
			e.Cancel = true;
			if(e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps)
			{
				Process.Start(e.Url.ToString());
			}
		}
	}

	public override void Update(GameTime gameTime)
	{
		base.Update(gameTime);
		KeyboardState state = Keyboard.GetState();
		if (state.IsKeyDown(Keys.LeftControl) || state.IsKeyDown(Keys.RightControl))
		{
			// Comparing with the previous frame's state toggles search only when F goes down, so
			// holding Ctrl+F does not repeat.
			if (state.IsKeyDown(Keys.F) && !this.keyboardState.IsKeyDown(Keys.F))
			{
				this.ToggleSearch();
			}
		}
		this.keyboardState = state;
		if (GameHost.ErrorReporter.IsConnected())
		{
			// A new reconnect starts on the thread pool only if none is running, the error
			// reporter is connected and the daemon is Ready, so at most one runs at a time.
			if (this.ReconnectTask == null || this.ReconnectTask.IsCompleted)
			{
				if (GameHost.DaemonHost.GetState() == ClientStates.LoadState.Ready)
				{
					this.ReconnectTask = TaskExtensions.ObserveFaults(Task.Factory.StartNew(this.ReconnectChat, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default));
				}
			}
		}
	}

	/// <summary>
	/// One subscription is added for each event type this class handles; UnregisterHandlers removes
	/// them all in one call.
	/// </summary>
	private void RegisterHandlers()
	{
		this.eventPublisher.FromAny().Where<GameStatusEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<SnapshotAppliedEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<HunterChatMessageEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<PlayerEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<HunterQueueChangedEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<HunterKilledEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<PlayerKilledEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<FriendlyHunterKilledEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<FriendlyPlayerKilledEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<SelectedHunterChangedEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<CountdownStartedEvent>().Notify(this);
		this.eventPublisher.FromAny().Where<CountdownEndedEvent>().Notify(this);
	}

	private void UnregisterHandlers()
	{
		this.eventPublisher.FromAny().UnregisterTarget(this);
	}

	public void Handle(HunterKilledEvent e)
	{
		Hunter hunter = e.GetHunter().Hunter;
		this.LogError("Hunter Died", string.Format("Hunter '{0}' @ [x: {1}, y: {2}] has been murdered!", hunter.FullName, hunter.x, hunter.y), "undie");
	}

	public void Handle(PlayerKilledEvent e)
	{
		Player player = e.GetPlayer().Player;
		// Reads the position of the player's first hunter, so the player must have at least one.
		this.LogError("Hunter Spawned", string.Format("Hunter '{0}' spawned @ [x: {1}, y: {2}]", player.Name, player.Hunters[0].x, player.Hunters[0].y), "undie");
	}

	public void Handle(HunterQueueChangedEvent e)
	{
		this.UpdateTroops(false);
	}

	public void Handle(PlayerEvent e)
	{
		this.LogSuccess("Diconnect", string.Format(StringTable.Get(-1916522817), e.GetPlayer().Player.Hunters[0].FullName), "/ls");
	}

	public void Handle(FriendlyHunterKilledEvent e)
	{
		this.LogError("Reconnected", string.Format("Reconnected to {0} as {1}", e.GetHunterName(), e.GetX(), e.GetY()), "undie");
	}

	/// <summary>
	/// A formatting failure is reported rather than allowed to escape the event handler.
	/// </summary>
	public void Handle(FriendlyPlayerKilledEvent e)
	{
		try
		{
			this.LogError("Killthemall", string.Format("Attacker: {0}. Victim: {1}", e.GetPlayerName(), e.GetX(), e.GetY()), "undie");
		}
		catch(Exception ex)
		{
			GameHost.LogMessageExceptionWithReport(StringTable.Get(-1916523405), ex, false);
		}
	}

	public void Handle(SelectedHunterChangedEvent e)
	{
	}

	public void Handle(GameStatusEvent e)
	{
		this.SendGameStatus();
	}

	public void Handle(SnapshotAppliedEvent e)
	{
		this.RefreshPlayerList();
	}

	public void Handle(HunterChatMessageEvent e)
	{
		try
		{
			// Without a connected chat client the hunter message is dropped without any log entry.
			if(this.GetChatClient() != null && this.GetChatClient().IsConnected)
			{
				this.GetChatClient().SendHunterMessage(new HunterChatMessage(e.GetHunterName(), e.GetMessage()));
			}
		}
		catch(Exception ex)
		{
			GameHost.LogMessageException("Unable to send Hunter private message. Error: ", ex);
		}
	}

	public void Handle(CountdownStartedEvent e)
	{
		this.LogInfo("You're Online", string.Format("You have joined {0} seconds ago. {1}{2} connected. Timeout in {3} seconds.", new object[]{e.GetStart(),
			e.GetEnd(),
			e.IsAnnounce() ? " / Peak: " + e.GetLabel() : "",
			e.GetInterval().TotalSeconds,
			e.GetAction().ToString()}), null);
		// The running flag stays true from here until CountdownEndedEvent clears it.
		this.SetGameRunning(true);
	}

	public void Handle(CountdownEndedEvent e)
	{
		this.SetGameRunning(false);
	}
}
