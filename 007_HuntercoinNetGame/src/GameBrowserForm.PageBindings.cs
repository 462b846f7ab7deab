/*
 * Connects a hosted web page to the running game. When the page's document is ready, it binds a
 * long list of named JavaScript callbacks; each reads positional arguments from
 * JavascriptMethodEventArgs, calls into GameHost, the game status, troop manager, bot manager,
 * daemon host or chat client, and answers through e.Result. Most inline handlers catch exceptions
 * and log them with GameHost.LogMessageException, so a failure ends inside the handler instead of
 * reaching the page call, and some also set a fallback result. After binding, the page receives
 * the saved settings, and a background task either loads a login page or replays the signed-in
 * player and chat state, then shows the form. A continuation on uiScheduler then removes the
 * loading screen and enables the world view. The static helpers flatten deeply nested game rows
 * and entities into positional view-model tuples for the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Awesomium.Core;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Hunter = HuntercoinNetGame.Entity.Hunter;
using HunterRow = HunterBehaviourPair<HunterPathSource<HunterUpdatesPair<KeyValueTuple<UserHunterPair<BehaviourEntry<PlayerTroopInfo<HuntercoinNetGame.Entity.UserPlayer, System.Collections.Generic.List<MapItemCollection.MapItem>>, HuntercoinME.Behaviour.SDK.Model.TeamBehaviourInfo>, HuntercoinNetGame.Entity.UserHunter>, HuntercoinNetGame.Entity.Hunter>, System.Collections.Generic.IEnumerable<MapItemCollection.MapItem>>, MapItemCollection.PathItem>, HuntercoinME.Behaviour.SDK.Model.HunterBehaviourInfo>;

public sealed partial class GameBrowserForm : BaseWebForm,
	Mithril.Core.EventAggregator.IEventHandler<CountdownStartedEvent>,
	Mithril.Core.EventAggregator.IEventHandler<CountdownEndedEvent>,
	Mithril.Core.EventAggregator.IEventHandler<GameStatusEvent>,
	Mithril.Core.EventAggregator.IEventHandler<SnapshotAppliedEvent>,
	Mithril.Core.EventAggregator.IEventHandler<HunterChatMessageEvent>,
	Mithril.Core.EventAggregator.IEventHandler<PlayerEvent>,
	Mithril.Core.EventAggregator.IEventHandler<HunterQueueChangedEvent>,
	Mithril.Core.EventAggregator.IEventHandler<HunterKilledEvent>,
	Mithril.Core.EventAggregator.IEventHandler<PlayerKilledEvent>,
	Mithril.Core.EventAggregator.IEventHandler<FriendlyHunterKilledEvent>,
	Mithril.Core.EventAggregator.IEventHandler<FriendlyPlayerKilledEvent>,
	Mithril.Core.EventAggregator.IEventHandler<SelectedHunterChangedEvent>,
	Mithril.Core.EventAggregator.IEventHandler
{
	/// <summary>
	/// Builds a flag pairing the row with whether the owning user's queued player updates contain a
	/// match, as tested by the context's predicate IsHunterMarker.
	/// </summary>
	private static HunterBehaviourFlag<HunterRow, bool> HasQueuedPlayerUpdate(HunterRow row)
	{
		// The context exists so that its IsHunterMarker method can serve as the Exists predicate.
		// It reaches the owning user's playerQueuedUpdates through the row's nested keys. An empty
		// queue gives false.
		var context = new HunterSnapshotContext();
		context.Source = row;
		// The chain descends row, pathSource, updates, then the user's key to reach
		// playerQueuedUpdates.
		var queuedUpdates = context.Source.pathSource.updates.GetKey().Key().GetUser().GetKey().playerQueuedUpdates;
		return new HunterBehaviourFlag<HunterRow, bool>(context.Source, queuedUpdates.Exists(context.IsHunterMarker));
	}

	/// <summary>
	/// Unpacks one flagged row into player-level values plus a nested HunterDetails of hunter-level
	/// values. Both tuples are positional, so swapping two arguments of the same type compiles but
	/// moves a value into another slot on the page. The flag built by HasQueuedPlayerUpdate arrives
	/// here as summary.queuedDestruct.
	/// </summary>
	private static TenItemTuple<byte, string, float, float, bool, bool, bool, int, string, HunterDetails<bool, byte, string, int, bool, int, bool, bool, bool, int, bool, string, IEnumerable<IdNamePair<Guid, string>>, bool>> BuildPlayerSummary(HunterBehaviourFlag<HunterRow, bool> summary)
	{
		var entry = summary.entry;
		var pair = entry.pathSource.updates.GetKey();
		var user = pair.Key().GetUser();
		var player = user.GetKey().player.Player;
		var userHunter = pair.Key().userHunter;
		var hunter = pair.Value;
		var queuedMove = entry.pathSource.queuedMove;

		// The title combines the player's name with the number of hunters the player owns.
		var title = string.Format(StringTable.xd(-1916523709), player.Name, player.Hunters.Count);
		// Adds the loot of every hunter the player owns. For example, hunters with loot 1.5 and 2
		// give 3.5. A player with no hunters gives 0.
		var totalLoot = player.Hunters.Sum(GetHunterLoot);
		var behaviours = entry.hunterBehaviourInfo.AssignedBehaviours;

		// Several slots are derived: a non-null Waypoints becomes true, the pending-transaction
		// flag is negated, and the step is 0 when no move is queued. The final slot is true when
		// behaviours are disabled.
		var details = new HunterDetails<bool, byte, string, int, bool, int, bool, bool, bool, int, bool, string, IEnumerable<IdNamePair<Guid, string>>, bool>(
			hunter.IsGeneral,
			player.color,
			hunter.FullName,
			userHunter.EnemiesNear,
			hunter.Waypoints != null,
			userHunter.BlocksToDestination,
			!player.HasPendingTransaction,
			summary.queuedDestruct,
			queuedMove != null,
			queuedMove != null ? queuedMove.GetStep() : 0,
			userHunter.ShowPath,
			ColorExtensions.ToRgbHex(userHunter.PathColor, true),
			behaviours.Select(ToIdNamePair),
			!entry.hunterBehaviourInfo.BehavioursEnabled);

		// HasPendingTransaction is passed here as is, while the nested details carry its negation.
		// The seventh slot is true when the user's behaviours are disabled.
		return new TenItemTuple<byte, string, float, float, bool, bool, bool, int, string, HunterDetails<bool, byte, string, int, bool, int, bool, bool, bool, int, bool, string, IEnumerable<IdNamePair<Guid, string>>, bool>>(
			player.color,
			title,
			totalLoot,
			player.value,
			player.HasPendingTransaction,
			user.playerBehavioursInfo.HasBehaviours(),
			!user.playerBehavioursInfo.BehavioursEnabled,
			player.poison,
			player.address,
			details);
	}

	/// <summary>
	/// Only the Blocked and Ignored payloads count as blocking. Every other payload gives false.
	/// </summary>
	private static bool IsBlockingState(TaggedList.Tag tag)
	{
		return tag.payload == TaggedList.TagPayload.Blocked || tag.payload == TaggedList.TagPayload.Ignored;
	}

	private static ColorNameHunter<int, string, string> CreatePendingEntry(TaggedList.Tag tag)
	{
		// The entry takes -1 in the numeric slot and null in the third slot, with the tag's value
		// as its name.
		return new ColorNameHunter<int, string, string>(-1, tag.value, null);
	}

	private static float GetHunterLoot(Hunter hunter)
	{
		// Serves as the selector for Sum in BuildPlayerSummary.
		return hunter.loot;
	}

	/// <summary>
	/// Serves as the selector that turns each assigned behaviour's key and value into the id and
	/// name pair sent to the page.
	/// </summary>
	private static IdNamePair<Guid, string> ToIdNamePair(KeyValuePair<Guid, string> pair)
	{
		return new IdNamePair<Guid, string>(pair.Key, pair.Value);
	}

	private static NewsItem<string, string, string, string, string, string> BuildNewsItem(News news)
	{
		// The news id is prefixed with a fixed string. The date is split into separate short date
		// and short time strings, formatted with the current culture.
		return new NewsItem<string, string, string, string, string, string>(news.createdBy, string.Concat(StringTable.xd(-1916523691), news.id), news.title, news.text, news.date.ToShortDateString(), news.date.ToShortTimeString());
	}

	private static PathInfo<string, List<Vector2>, string> BuildPathInfo(MapItemCollection.PathItem path)
	{
		// The path's state enum is sent as its name via ToString, and the point list is passed
		// through without change.
		return new PathInfo<string, List<Vector2>, string>(path.GetFullName(), path.points, path.state.ToString());
	}

	private static ChatUserRow<string, string, int, bool, string> BuildChatUserRow(ChatUserContext<UserInfo, LabelEntry> context)
	{
		// A user with no game player is shown as not visible and coloured green. Otherwise the
		// player's visibility and tint are used.
		return new ChatUserRow<string, string, int, bool, string>(
			context.user.Nick,
			context.user.Status.ToString(),
			context.user.TimezoneOffset,
			context.gamePlayer != null ? context.gamePlayer.GetIsVisible() : false,
			context.gamePlayer != null ? ColorExtensions.ToRgbHex(context.gamePlayer.GetTint(), false) : ColorExtensions.ToRgbHex(Color.Green, false));
	}

	/// <summary>
	/// Registers a data source on the view's web session and subscribes to DocumentReady, where all
	/// page bindings and the startup sequence happen.
	/// </summary>
	private void InitializeBrowser(object state)
	{
		GetView().WebSession.AddDataSource(StringTable.xd(-1916523569), new BrowserDataSource());
		GetView().DocumentReady += OnBrowserDocumentReady;
	}

	/// <summary>
	/// Returns at once when the view is no longer live, so nothing is bound to a dead view.
	/// </summary>
	private void OnBrowserDocumentReady(object sender, UrlEventArgs arg)
	{
		if (!GetView().IsLive)
		{
			return;
		}

		GetView().IsTransparent = false;	//workaround for IsTransparent bug in Awesomium - forces surface invalidate
		GetView().IsTransparent = true;

		// Each BindMethod call exposes one named callback to the page. Handlers take page
		// arguments by position from e.Arguments and reply through e.Result.
		BindMethod(StringTable.xd(-1916523556), OnPointerMoved);
		BindMethod(StringTable.xd(-1916523565), delegate(object o, JavascriptMethodEventArgs e)
		{
			// The page's text is logged as a new Exception wrapping it. A non-string first
			// argument makes the cast throw.
			var mes = (string)e.Arguments[0];
			GameHost.LogMessageException(StringTable.xd(-1916532022), new Exception(mes));
		});
		BindMethod(StringTable.xd(-1916523523), delegate(object o, JavascriptMethodEventArgs e)
		{
			try
			{
				// A failure while exiting is logged, not thrown back into the page call.
				GameHost.ExitGame();
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533236), ex);
			}
		});
		BindMethod(StringTable.xd(-1916523536), OnLogin);
		BindMethod(StringTable.xd(-1916523645), OnGetSubscriptionPlan);
		BindMethod(StringTable.xd(-1916523632), OnCopyToClipboard);
		BindMethod(StringTable.xd(-1916523586), OnGetSelectedCell);
		BindMethod(StringTable.xd(-1916523957), OnRefreshWallet);
		BindMethod(StringTable.xd(-1916523950), OnAcceptTrajectory);
		BindMethod(StringTable.xd(-1916523935), OnGetEmptyResult);
		BindMethod(StringTable.xd(-1916524021), delegate(object o, JavascriptMethodEventArgs e)
		{
			try
			{
				// With fewer than three arguments, the handler answers with a fixed error string
				// and sends nothing.
				if (e.Arguments.Length < 3)
				{
					e.Result = StringTable.xd(-1916531873);
					return;
				}
				var nick = e.Arguments[0].ToString();
				// The amount must arrive as a string and is parsed with the invariant culture, so
				// "1.5" means 1.5 under any locale. A parse failure lands in the catch and leaves
				// e.Result unset.
				var count = float.Parse((string)e.Arguments[1], System.Globalization.CultureInfo.InvariantCulture);
				var surname = e.Arguments[2].ToString();
				string errString;
				// Whatever error text SendCoins writes out is returned to the page as the result.
				GameHost.DaemonHost.SendCoins(nick, count, null, null, surname, out errString);
				e.Result = errString;
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532206), ex);
			}
		});
		BindMethod(StringTable.xd(-1916518532), delegate(object o, JavascriptMethodEventArgs e)
		{
			try
			{
				// Both arguments are cast straight to int. Any other type throws and is only
				// logged.
				int x = (int)e.Arguments[0];
				int width = (int)e.Arguments[1];
				// With no world screen, the call does nothing.
				if (GameHost.WorldScreen != null)
				{
					// Only X and Width come from the page. Y and Height are kept from
					// the current viewport, so the page resizes just one axis.
					GameHost.WorldScreen.SetViewport(new Viewport(x, GameHost.WorldScreen.GetViewport().Y, width, GameHost.WorldScreen.GetViewport().Height));
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532164), ex);
			}
		});
		BindMethod(StringTable.xd(-1916520067), delegate(object o, JavascriptMethodEventArgs e)
		{
			try
			{
				// The page's GUI settings are stored as the raw string. That same string is handed
				// back to the page at startup.
				GameHost.GameSettings.GUISettings = e.Arguments[0].ToString();
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532006), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524005), OnGetSettings);
		BindMethod(StringTable.xd(-1916523998), MarkReady);
		BindMethod(StringTable.xd(-1916523829), delegate(object sender2, JavascriptMethodEventArgs e)
		{
			try
			{
				// The page sends its settings as JSON. SaveToSettings updates
				// GameHost.GameSettings by reference, and its return value becomes the page's
				// result.
				var gs = JsonConvert.DeserializeObject<DTOGameSettings>(e.Arguments[0].ToString());
				e.Result = gs.SaveToSettings(ref GameHost.GameSettings, uiScheduler);
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916534106), ex);
			}
		});
		BindMethod(StringTable.xd(-1916523822), delegate(object sender2, JavascriptMethodEventArgs e)
		{
			// Clears the ready flag that MarkReady is bound to handle.
			SetReadyFlag(false);
		});
		BindMethod(StringTable.xd(-1916523781), CheckExecutableExists);
		BindMethod(StringTable.xd(-1916523900), CheckDisplayMode);
		BindMethod(StringTable.xd(-1916523857), ShowDaemonFilePicker);
		BindMethod(StringTable.xd(-1916524216), SetStepLimit);
		BindMethod(StringTable.xd(-1916524204), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				// The fixed label names the selection path, so RemovePathsNamed can later find and
				// drop it.
				var label = StringTable.xd(-1916531998);
				var id = e.Arguments[0].ToString();
				Hunter hunter = GetGameStatus().FindHunter(id);
				if (hunter != null)
				{
					// Only hunters of the own player are handed to the troop manager and UpdateSelectedTarget.
					// Paths and selection apply to any hunter.
					if (hunter.Player.IsOwnPlayer)
					{
						GetGameStatus().MyTroopsManager.SelectHunter(hunter);
						UpdateSelectedTarget(hunter);
					}
					// When the hunter has no path, any earlier selection path is removed, so a
					// stale path never stays drawn.
					PathVisualizer path = hunter.GetPath(GameHost.MapController.GetMap(), GameHost.WorldScreen.PathBuilder, null);
					if (path != null)
					{
						path.Thickness = 4f;
						path.Label = label;
						GameHost.PathOverlay.AddPath(path);
					}
					else
					{
						GameHost.PathOverlay.RemovePathsNamed(label);
					}
					GameHost.WorldScreen.ShowHunterSelection(hunter);
				}
				else
				{
					// An unknown id also clears the selection path.
					GameHost.PathOverlay.RemovePathsNamed(label);
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532085), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524163), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				// The index and flag are cast directly from the page and forwarded to SetTeamFlag.
				var hunterIndex = (int)e.Arguments[0];
				var promptAll = (bool)e.Arguments[1];
				GameHost.WorldScreen.SetTeamFlag(hunterIndex, promptAll);
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532397), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524281), OnMoveSelectedHunter);
		BindMethod(StringTable.xd(-1916524272), OnMoveTo);
		BindMethod(StringTable.xd(-1916524255), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				var id = e.Arguments[0].ToString();
				// Any exception makes the page's result false.
				e.Result = TargetHunter(id);
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532273), ex);
				e.Result = false;
			}
		});
		BindMethod(StringTable.xd(-1916524237), OnSelectTarget);
		BindMethod(StringTable.xd(-1916524076), OnSetShowPath);
		BindMethod(StringTable.xd(-1916524061), OnSetPathColor);
		BindMethod(StringTable.xd(-1916524156), OnRemoveTarget);
		BindMethod(StringTable.xd(-1916524137), SelectTroop);
		BindMethod(StringTable.xd(-1916524098), OnCaptureScreenshot);
		BindMethod(StringTable.xd(-1916524472), OnGetAlarmSettings);
		BindMethod(StringTable.xd(-1916524463), OnSetAlarmSettings);
		BindMethod(StringTable.xd(-1916524424), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				var b = (bool)e.Arguments[0];
				GameHost.GameSettings.SoundEnabled = b;
				// When sound is turned off, GameHost.StopSound() is called before saving. The setting is
				// saved in both cases.
				if (!b)
				{
					GameHost.StopSound();
				}
				GameHost.GameSettings.Save();
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532644), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524534), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				// The page's integer is scaled by a tenth. For example, 7 sets MasterVolume to
				// 0.7.
				float volume = (int)e.Arguments[0];
				SoundEffect.MasterVolume = volume / 10f;
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532632), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524521), OnPlayAlarm);
		BindMethod(StringTable.xd(-1916524482), OnGetPlayerScores);
		BindMethod(StringTable.xd(-1916519342), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				GameHost.ToggleMenu();
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916532712), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524342), OnOpenUrl);
		BindMethod(StringTable.xd(-1916524328), OnExecuteCommand);
		BindMethod(StringTable.xd(-1916524318), OnSetPlayerMessage);
		BindMethod(StringTable.xd(-1916524408), delegate(object by, JavascriptMethodEventArgs e)
		{
			// The result starts as false, so a rejected message or an exception reports failure.
			// Only a completed send sets it to true.
			e.Result = false;
			try
			{
				var room = e.Arguments[0].ToString();
				var message = e.Arguments[1].ToString();
				string errorMessage;
				if (TryCheckMessage(message, out errorMessage))
				{
					// The last-message time is recorded before sending, and only when
					// TryCheckMessage accepts the text.
					SetLastMessageTime(DateTime.Now);
					GetChatClient().SendMessageToRoom(room, new ChatMessage(message));
					e.Result = true;
				}
				else
				{
					// A rejected message is reported as a notice carrying the checker's error
					// text.
					LogNotice(StringTable.xd(-1916522413), errorMessage, null);
					return;
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916522370), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524372), SetChatOpacity);
		BindMethod(StringTable.xd(-1916524358), delegate(object by, JavascriptMethodEventArgs e)
		{
			// A Null result means the room request was made. A failure returns a formatted string
			// containing the exception message.
			e.Result = JSValue.Null;

			try
			{
				SetLastMessageTime(DateTime.Now);
				var toCreate = new ChatRoom();
				toCreate.Name = e.Arguments[0].ToString();
				var password = e.Arguments[1].ToString();
				GetChatClient().CreateChatRoom(toCreate, password);
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916522468), ex);
				e.Result = string.Format(StringTable.xd(-1916522453), ex.Message);
			}
		});
		BindMethod(StringTable.xd(-1916524729), HandleJoinChatRoom);
		BindMethod(StringTable.xd(-1916524718), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				var chatRoomName = e.Arguments[0].ToString();
				GetChatClient().LeaveChatRoom(chatRoomName);
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916522302), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524674), OnOpenChatRoom);
		BindMethod(StringTable.xd(-1916524789), OnSetUserColor);
		BindMethod(StringTable.xd(-1916524778), SearchHunters);
		BindMethod(StringTable.xd(-1916524765), OnSelectHunter);
		BindMethod(StringTable.xd(-1916524596), PublishPlayerHunters);
		BindMethod(StringTable.xd(-1916524571), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				// Guards against a null ToString result before queuing the hunter update.
				var id = e.Arguments[0].ToString();
				if (id != null)
				{
					GetGameStatus().MyTroopsManager.QueueHunterUpdate(id);
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533206), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524660), OnClearHunterQueuedUpdates);
		BindMethod(StringTable.xd(-1916524654), OnClearPlayerQueuedUpdates);
		BindMethod(StringTable.xd(-1916524623), SetTroopPathColor);
		BindMethod(StringTable.xd(-1916524970), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				var id = e.Arguments[0].ToString();
				var newValue = (bool)e.Arguments[1];
				// An unknown id does nothing.
				UserHunter newHunter = GetGameStatus().MyTroopsManager.FindUserHunter(id);
				if (newHunter != null)
				{
					// ShowPath is set before UpdatePathForHunter, so the path is rebuilt using the
					// new flag.
					newHunter.ShowPath = newValue;
					GetGameStatus().MyTroopsManager.UpdatePathForHunter(newHunter);
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533103), ex);
			}
		});
		BindMethod(StringTable.xd(-1916524935), OnSubmitTroopTransaction);
		BindMethod(StringTable.xd(-1916525055), OnSendAllQueuedMoves);
		BindMethod(StringTable.xd(-1916525009), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				var id = e.Arguments[0].ToString();
				var position = e.Arguments[1].ToString();
				// Blank or whitespace input is normalised to null before it is passed to SetRewardAddress.
				if (string.IsNullOrWhiteSpace(position))
				{
					position = null;
				}

				// Only the user's own player is accepted. Any other id, or one not found, gets a
				// fixed error result.
				Player player = GetGameStatus().FindPlayer(id);
				if (player != null && player.IsOwnPlayer)
				{
					string errorString = null;
					if (GameHost.DaemonHost.SetRewardAddress(player, position, out errorString))
					{
						// UpdateTroops(false) runs only when the transaction call reports success. The
						// error string is returned to the page either way, so it is null on
						// success.
						UpdateTroops(false);
					}
					e.Result = errorString;
				}
				else
				{
					e.Result = StringTable.xd(-1916533491);
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533408), ex);
				// On an exception, the page receives the exception message as its result.
				e.Result = ex.Message;
			}
		});
		BindMethod(StringTable.xd(-1916525007), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				var id = e.Arguments[0].ToString();
				// Unlike the reward address, this string is passed on as is, even when blank.
				var position = e.Arguments[1].ToString();

				Player p = GetGameStatus().FindPlayer(id);
				if (p != null && p.IsOwnPlayer)
				{
					string errorString = null;
					// Troops are refreshed only when the transfer call reports success.
					// errorString is returned to the page either way.
					if (GameHost.DaemonHost.TransferPlayer(p, position, out errorString))
					{
						UpdateTroops(false);
					}
					e.Result = errorString;
				}
				else
				{
					e.Result = StringTable.xd(-1916533491);
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533484), ex);
				e.Result = ex.Message;
			}
		});
		BindMethod(StringTable.xd(-1916524834), OnSetTeamBehavioursEnabled);
		BindMethod(StringTable.xd(-1916524829), OnSetHunterBehavioursEnabled);
		BindMethod(StringTable.xd(-1916524928), SubmitTroopOrder);
		BindMethod(StringTable.xd(-1916524909), GetReservedPlayers);
		BindMethod(StringTable.xd(-1916524875), OnReservePlayerName);
		BindMethod(StringTable.xd(-1916525220), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				// The ids arrive as one semicolon-separated string, so "a;b" gives ["a","b"]. An
				// empty string gives a single empty element.
				string[] IDs = (e.Arguments[0].ToString() ?? string.Empty).Split(';');
				e.Result = GetGameStatus().BotManager.GetBehavioursConfigurationNamesJson(IDs);
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533527), ex);
				e.Result = JSValue.Null;
			}
		});
		BindMethod(StringTable.xd(-1916525190), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				// Null is returned to the page when the lookup throws.
				e.Result = GetGameStatus().BotManager.GetBehavioursHunterNamesJson();
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533631), ex);
				e.Result = JSValue.Null;
			}
		});
		BindMethod(StringTable.xd(-1916525305), OnGetBehavioursConfigurations);
		BindMethod(StringTable.xd(-1916525279), OnSaveBehaviourConfiguration);
		BindMethod(StringTable.xd(-1916525118), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				// Guid.Parse throws on a malformed id, which lands in the catch. Both paths reply
				// with the same ErrorResult JSON shape.
				var id = Guid.Parse(e.Arguments[0].ToString());
				string errorString = null;
				GetGameStatus().BotManager.RemoveConfiguration(id, out errorString);
				e.Result = JsonConvert.SerializeObject(new ErrorResult<string>(errorString));
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533781), ex);
				e.Result = JsonConvert.SerializeObject(new ErrorResult<string>(ex.Message));
			}
		});
		BindMethod(StringTable.xd(-1916525059), OnGetHunterBehaviours);
		BindMethod(StringTable.xd(-1916525177), OnUpdateHunterBehaviours);
		BindMethod(StringTable.xd(-1916525142), delegate(object by, JavascriptMethodEventArgs e)
		{
			try
			{
				var id = e.Arguments[0].ToString();
				BehaviourActionContext newValue;
				// An unknown context name is logged with no exception and leaves e.Result unset.
				if (Enum.TryParse(e.Arguments[1].ToString(), out newValue))
				{
					e.Result = GetGameStatus().BotManager.GetBehaviourActionsJson(id, newValue);
				}
				else
				{
					GameHost.LogMessageException(StringTable.xd(-1916533592), null);
				}
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException(StringTable.xd(-1916533934), ex);
				e.Result = JSValue.Null;
			}
		});
		BindMethod(StringTable.xd(-1916525493), OnGetPlayerBehaviourActions);
		BindMethod(StringTable.xd(-1916525467), OnPerformBehaviourAction);
		BindMethod(StringTable.xd(-1916525558), ForwardExternalData);
		BindMethod(StringTable.xd(-1916525551), SetPathVisibilityMode);

		// Pushes the saved GUI settings, chat opacity and sound flag into the page. Opacity and
		// the sound flag are JSON-serialised, while GUISettings is sent as its raw string.
		CallFunction(StringTable.xd(-1916518431), StringTable.xd(-1916525516), new string[] { GameHost.GameSettings.GUISettings });
		CallFunction(StringTable.xd(-1916530895), StringTable.xd(-1916525361), new string[] { JsonConvert.SerializeObject(GameHost.GameSettings.ChatOpacity) });
		CallFunction(StringTable.xd(-1916518565), StringTable.xd(-1916524424), new string[] { JsonConvert.SerializeObject(GameHost.GameSettings.SoundEnabled) });
		// The path visibility mode is sent here and sent again in the signed-in branch below.
		SendPathVisibilityMode(GetGameStatus().PendingPathVisibilityMode);
		CreateLabelView(640, 480);

		// Runs off the UI thread. A user who is not signed in gets the login page. Otherwise the
		// player list is refreshed, and the logged-in and room-list handlers are replayed with the
		// chat client's current rooms as if those events had just arrived.
		var startup = Task.Factory.StartNew(() =>
		{
			if (!GameHost.ErrorReporter.IsSignedIn())
			{
				LoadLoginPage(null);
			}
			else
			{
				RefreshPlayerList();
				SendPathVisibilityMode(GetGameStatus().PendingPathVisibilityMode);
				OnLoggedIn(GetChatClient(), EventArgs.Empty);
				OnRoomListReceived(GetChatClient(), new HuntercoinME.ClientServer.Client.ChatClient.GetRoomListEventArgs(GetChatClient().ChatRooms));
			}
			// Visibility is set through UiContext.Post because this code runs on a background
			// thread.
			this.UiContext.Post(state => base.Visible = true, null);
		});
		// The continuation runs on uiScheduler whether the task completed or faulted, and
		// ObserveFaults is applied to the continuation.
		TaskExtensions.ObserveFaults(startup.ContinueWith(OnStartupCompleted, uiScheduler));
	}

	/// <summary>
	/// Runs on the UI scheduler after the startup task. It drops the loading screen, enables the
	/// world screen, then calls SendStartup.
	/// </summary>
	private void OnStartupCompleted(Task task)
	{
		GameHost.RemoveComponent(GameHost.LoadingScreen);
		GameHost.WorldScreen.isEnabled = true;
		SendStartup();
	}

	private void RefreshUserInterface(object state)
	{
		// Reloading the page raises DocumentReady again, so the bindings and the startup sequence
		// above run anew.
		LoadUrl(GetUrl());
	}

	/// <summary>
	/// Connects only when the chat client is disconnected, logging a notice first. The calling
	/// thread is then blocked for 30 seconds in both cases, so this must not run on the UI thread.
	/// </summary>
	private void ReconnectChat()
	{
		if (!GetChatClient().IsConnected)
		{
			LogNotice(StringTable.xd(-1916521352), StringTable.xd(-1916525352), null);
			GetChatClient().Connect();
		}
		Thread.Sleep(30000);
	}

	/// <summary>
	/// Holds the text for a parameterless copy method. Windows Forms Clipboard.SetText needs an STA
	/// thread and throws on null or empty text.
	/// </summary>
	private sealed class ClipboardCopier
	{
		public string TextToCopy;

		public void CopyToClipboard()
		{
			System.Windows.Forms.Clipboard.SetText(TextToCopy);
		}
	}

	/// <summary>
	/// Carries the command text and owning form, so FetchAndShowText can run the command and post
	/// its output to the owner's log.
	/// </summary>
	private sealed class ChatCommandContext
	{
		public string Command;
		public GameBrowserForm Owner;

		public void FetchAndShowText()
		{
			try
			{
				// A new handler is created for each command, built from the owner's GameHost.
				var handler = new ChatCommandHandler(Owner.GameHost);
				string text = handler.Execute(Command);
				if (text != null)
				{
					// Null text skips the replacement but is still passed to AddLogMessage.
					text = text.Replace(StringTable.xd(-1916530925), StringTable.xd(-1916530901));
				}
				Owner.AddLogMessage(DateTime.Now, StringTable.xd(-1916530882), text, null);
			}
			catch (Exception ex)
			{
				// Failures are reported through LogExceptionWithReport instead of propagating out of the background
				// call.
				Owner.GameHost.LogExceptionWithReport(ex, true);
			}
		}
	}

	private sealed partial class HunterLabelContext
	{
		/// <summary>
		/// Per-hunter label data: image bytes, vertical and horizontal anchors, the owning form,
		/// the hunter and its label text.
		/// </summary>
		public byte[] ImageBytes;
		public HunterOverlayManager.VerticalAnchor Vertical;
		public HunterOverlayManager.HorizontalAnchor Horizontal;
		public GameBrowserForm Owner;
		public Hunter Hunter;
		public string Label;
	}
}
