/*
 * Connects the embedded web page's JavaScript callbacks to the game state for hunters, troops, bot
 * behaviours, the wallet and setup checks. Each handler reads its inputs from e.Arguments and goes
 * through GetGameStatus(), MyTroopsManager, BotManager or GameHost. A handler either sets e.Result
 * for the caller or pushes JSON back into the page with CallFunction. Many handlers that change
 * troop or behaviour state end with UpdateTroops(false) so the page shows the new state. Each
 * handler catches its own exceptions and passes them to GameHost.LogMessageException, so a failure
 * does not propagate out of the handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Awesomium.Core;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework.Graphics;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Hunter = HuntercoinNetGame.Entity.Hunter;
using Path = System.IO.Path;

public sealed partial class GameBrowserForm : BaseWebForm, IEventHandler<CountdownStartedEvent>, IEventHandler<CountdownEndedEvent>, IEventHandler<GameStatusEvent>, IEventHandler<SnapshotAppliedEvent>, IEventHandler<HunterChatMessageEvent>, IEventHandler<PlayerEvent>, IEventHandler<HunterQueueChangedEvent>, IEventHandler<HunterKilledEvent>, IEventHandler<PlayerKilledEvent>, IEventHandler<FriendlyHunterKilledEvent>, IEventHandler<FriendlyPlayerKilledEvent>, IEventHandler<SelectedHunterChangedEvent>, IEventHandler
{
	/// <summary>
	/// Filters hunters on the map by a "player" or "player.hunter" query and returns them as a JSON
	/// array. For example, "bob.ali" gives a player filter of "bob" and a hunter prefix of "ali",
	/// matching players whose name ends with "bob" and their hunters whose name starts with "ali".
	/// "bob" alone matches players whose name contains "bob" and returns all of their hunters.
	/// "bob." leaves an empty hunter prefix, so all hunters of the matching players pass.
	/// </summary>
	private void SearchHunters(object sender, JavascriptMethodEventArgs e)
	{
		string argument;
		int indexOf;
		try
		{
			argument = e.Arguments[0].ToString();
			indexOf = argument.IndexOf('.');
			// With a dot, the player part is matched as a suffix; without one, it is matched as a
			// case-insensitive substring.
			var isFullName = indexOf >= 0;
			var playerNameFilter = (indexOf > -1) ? argument.Substring(0, indexOf) : argument;
			// Searches for the first dot again, which gives the same index as indexOf, so the
			// hunter part is everything after the first dot.
			var text = (indexOf > -1) ? argument.Substring(argument.IndexOf('.') + 1) : null;
			// isStunned is taken only from whether the hunter's Waypoints is non-null. On an
			// exception, e.Result is left unset.
			e.Result = JsonConvert.SerializeObject(GetGameStatus().PlayersOnMap
				.Where(id => isFullName ? id.Name.EndsWith(playerNameFilter, StringComparison.OrdinalIgnoreCase) : id.Name.IndexOf(playerNameFilter, StringComparison.OrdinalIgnoreCase) >= 0)
				.SelectMany(player => player.Hunters, (player, hunter) => new
				{
					p = player,
					hunter = hunter
				})
				.Where(pair => string.IsNullOrEmpty(text) || pair.hunter.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase))
				.Select(pair => new
				{
					hunter = pair.hunter.FullName,
					color = pair.p.color,
					loot = pair.hunter.loot,
					isStunned = (pair.hunter.Waypoints != null),
					isGeneral = pair.hunter.IsGeneral
				}));
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("GetPlayers_method", ex);
		}
	}
	/// <summary>
	/// Returns SelectHunter's result for the name passed from the page.
	/// </summary>
	private void OnSelectHunter(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			e.Result = SelectHunter(text);
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("GetHunter_method", innerException);
		}
	}
	/// <summary>
	/// Sends the page every hunter owned by the address of the named hunter's player. Several
	/// player entries on the map can share one address, and the query gathers the hunters of all of
	/// them into one section. The result is pushed to the page through CallFunction; e.Result is
	/// not set.
	/// </summary>
	private void PublishPlayerHunters(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			var hunter = GetGameStatus().FindHunter(text);
			if (hunter != null)
			{
				// The inner try keeps a failure while reading the address or building the list
				// under its own log tag, separate from a failure during the lookup.
				try
				{
					var address = hunter.Player.address;
					if (!string.IsNullOrEmpty(address))
					{
						// The query is lazy and is only enumerated when JsonConvert serializes it
						// in the call below.
						var hunters = from player in GetGameStatus().PlayersOnMap
						where player.address == address
						from id in player.Hunters
						select new
						{
							isGeneral = id.IsGeneral,
							color = id.Player.color,
							hunter = id.FullName,
							loot = id.loot,
							isStunned = (id.Waypoints != null),
							isOwn = id.Player.IsOwnPlayer,
							isTarget = id.IsTarget
						};
						CallFunction("functions", "addHuntersSectionToHuntercoinMap", new[]
						{
							JsonConvert.SerializeObject(new
							{
								address = hunter.Player.address,
								hunters = hunters
							})
						});
					}
					else
					{
						// If the hunter's player has no address, nothing is sent to the page and
						// only an error is logged.
						LogError("MapController", string.Format("Unknown address for '{0}'.", text), null);
					}
				}
				catch (Exception innerException)
				{
					GameHost.LogMessageException("GetHunterAddress_method", innerException);
				}
			}
			else
			{
				LogError("MapController", string.Format("Hunter '{0}' not found.", text), null);
			}
		}
		catch (Exception innerException2)
		{
			GameHost.LogMessageException("GetHunter_method", innerException2);
		}
	}
	/// <summary>
	/// Marks the named hunter as selected in the troops manager. FindHunter's result is passed on
	/// as it is, even when no hunter matched.
	/// </summary>
	private void SelectTroop(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			if (text != null)
			{
				GetGameStatus().MyTroopsManager.SelectHunter(GetGameStatus().FindHunter(text));
			}
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("ToggleTroopsSelection_method", innerException);
		}
	}
	/// <summary>
	/// Discards the queued updates for the given name, then refreshes the troop view so the page
	/// shows the cleared queue.
	/// </summary>
	private void OnClearPlayerQueuedUpdates(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			if (text != null)
			{
				GetGameStatus().MyTroopsManager.DiscardQueuedUpdates(text);
				UpdateTroops(false);
			}
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("RerollTroop_method", innerException);
		}
	}
	/// <summary>
	/// Flushes the queued updates for the given name. No UpdateTroops call follows this one.
	/// </summary>
	private void OnClearHunterQueuedUpdates(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			if (text != null)
			{
				GetGameStatus().MyTroopsManager.FlushQueuedUpdates(text);
			}
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("UseMyTroopBonus_method", innerException);
		}
	}
	/// <summary>
	/// Applies a hex colour to one of the user's own hunters. For names that FindUserHunter does
	/// not return, nothing changes. RefreshPathColor runs after the colour is stored so that the
	/// new value is the one used.
	/// </summary>
	private void SetTroopPathColor(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			var hex = e.Arguments[1].ToString();
			var userHunter = GetGameStatus().MyTroopsManager.FindUserHunter(text);
			if (userHunter != null)
			{
				userHunter.PathColor = ColorExtensions.ParseHexColor(hex);
				GetGameStatus().MyTroopsManager.RefreshPathColor(userHunter);
			}
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("SetTroopColor_method", innerException);
		}
	}
	/// <summary>
	/// Returns whatever SubmitTransaction gives for the two string arguments, then refreshes the
	/// troop view.
	/// </summary>
	private void OnSubmitTroopTransaction(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			var text2 = e.Arguments[1].ToString();
			e.Result = GetGameStatus().MyTroopsManager.SubmitTransaction(text, text2);
			UpdateTroops(false);
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("CheckActionPath_method", innerException);
		}
	}
	/// <summary>
	/// Runs SendQueuedMoves and the troop refresh on a thread-pool task, so the JavaScript call
	/// returns before the moves are sent. ObserveFaults is attached to the task because the
	/// handler's own catch only covers starting the task.
	/// </summary>
	private void OnSendAllQueuedMoves(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var factory = Task.Factory;
			Action action = delegate
			{
				GameHost.DaemonHost.SendQueuedMoves();
				UpdateTroops(false);
			};
			TaskExtensions.ObserveFaults(factory.StartNew(action));
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebGiveTroop", innerException);
		}
	}
	/// <summary>
	/// Orders a troop action. Arguments are the action code, two names and a "true"/"false" flag.
	/// With the flag set, the order goes through ClaimReservedPlayer; otherwise it goes through
	/// SendTransaction. In both cases e.Result is the message written to s, and the troop view is
	/// refreshed only when the call reports success.
	/// </summary>
	private void SubmitTroopOrder(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			// The JS value is converted to int and then cast to byte, which keeps only the low
			// eight bits in C#'s default unchecked context.
			var action = (byte)((int)e.Arguments[0]);
			var text = e.Arguments[1].ToString();
			var text2 = e.Arguments[2].ToString();
			// bool.Parse accepts only "true" or "false" in any letter case. Any other text throws,
			// and the catch below returns that exception's message.
			var forcePath = bool.Parse(e.Arguments[3].ToString());
			// A blank second name is passed on as null, so "   " and "" mean the same thing
			// downstream.
			if (string.IsNullOrWhiteSpace(text2))
			{
				text2 = null;
			}
			string s = null;
			if (forcePath)
			{
				var userHunter = GetGameStatus().MyTroopsManager.ClaimReservedPlayer(action, text, text2, string.Empty, out s);
				if (userHunter != null)
				{
					UpdateTroops(false);
				}
			}
			else
			{
				string text3;
				if (GetGameStatus().MyTroopsManager.SendTransaction(action, text, text2, string.Empty, out text3, out s))
				{
					UpdateTroops(false);
				}
			}
			e.Result = s;
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("SetHunterAction_method", ex);
			// The exception text is returned to the page in place of the normal message.
			e.Result = ex.Message;
		}
	}
	/// <summary>
	/// Turns the behaviours for a whole team on or off, then refreshes the troop view. Parse errors
	/// are sent back as e.Result.
	/// </summary>
	private void OnSetTeamBehavioursEnabled(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			var enabled = bool.Parse(e.Arguments[1].ToString());
			GetGameStatus().BotManager.SetTeamBehavioursEnabled(text, enabled);
			UpdateTroops(false);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("ToggleIsTarget_method", ex);
			e.Result = ex.Message;
		}
	}
	/// <summary>
	/// Same as the team version, but for the behaviours of one named hunter.
	/// </summary>
	private void OnSetHunterBehavioursEnabled(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			var enabled = bool.Parse(e.Arguments[1].ToString());
			GetGameStatus().BotManager.SetHunterBehavioursEnabled(text, enabled);
			UpdateTroops(false);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("ToggleIsPatrol_method", ex);
			e.Result = ex.Message;
		}
	}
	/// <summary>
	/// Reloads and pushes wallet data on a background task, so the page's call returns immediately.
	/// Faults are observed, not rethrown.
	/// </summary>
	private void OnRefreshWallet(object sender, JavascriptMethodEventArgs e)
	{
		var task = Task.Factory.StartNew(new Action(PushWalletData));
		TaskExtensions.ObserveFaults(task);
	}
	/// <summary>
	/// OpenWalletAccount reports failure through its out string. A null value is treated as
	/// success, and only then is the wallet data pushed again.
	/// </summary>
	private void OnAcceptTrajectory(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			string text;
			var text2 = e.Arguments[0].ToString();
			GameHost.DaemonHost.OpenWalletAccount(text2, out text);
			if (text != null)
			{
				LogError("OnWebAcceptTrajectory".ToLower(), text, null);
			}
			else
			{
				LogSuccess("OnWebAcceptTrajectory".ToLower(), "Waited path accepted.", null);
				PushWalletData();
			}
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("AcceptTrajectory_method", innerException);
		}
	}
	/// <summary>
	/// Sets the message of one of the user's own players. Returns false for an unknown name, a
	/// player the user does not own, or an error from the daemon, and true only when the daemon
	/// reports no error.
	/// </summary>
	private void OnSetPlayerMessage(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			var message = e.Arguments[1].ToString();
			var player = GetGameStatus().FindPlayer(text);
			if (player == null)
			{
				LogError("OnWebTestHunter".ToLower(), string.Format("{0} is not a player.", text), null);
				e.Result = false;
			}
			else
			{
				if (!player.IsOwnPlayer)
				{
					LogError("OnWebTestHunter".ToLower(), string.Format("{0} is not one of your players.", text), null);
					e.Result = false;
				}
				else
				{
					string text2;
					GameHost.DaemonHost.SetPlayerMessage(player, message, out text2);
					if (text2 == null)
					{
						e.Result = true;
					}
					else
					{
						LogError("OnWebTestHunter".ToLower(), text2, null);
						e.Result = false;
					}
				}
			}
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("TestHunter_method", innerException);
		}
	}
	/// <summary>
	/// Returns the behaviour configurations JSON. On failure the page receives JS null instead of
	/// leaving the result unset.
	/// </summary>
	private void OnGetBehavioursConfigurations(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			e.Result = GetGameStatus().BotManager.GetBehavioursConfigurationsJson();
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("GetCallbacks_method", innerException);
			e.Result = JSValue.Null;
		}
	}
	/// <summary>
	/// Asks for the actions in the Players context, passing null as the first argument.
	/// </summary>
	private void OnGetPlayerBehaviourActions(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			e.Result = GetGameStatus().BotManager.GetBehaviourActionsJson(null, BehaviourActionContext.Players);
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebGetCallback".ToLower(), innerException);
			e.Result = JSValue.Null;
		}
	}
	/// <summary>
	/// Deserializes the page's request, runs it, refreshes the troops, and returns {error} with a
	/// null error on success.
	/// </summary>
	private void OnPerformBehaviourAction(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var obj = JsonConvert.DeserializeObject<BehaviourActionRequest>(e.Arguments[0].ToString());
			string text = null;
			GetGameStatus().BotManager.PerformBehaviourAction(obj, out text);
			UpdateTroops(false);
			e.Result = JsonConvert.SerializeObject(
				new
				{
					error = text
				});
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebOpenBehaviourFile".ToLower(), innerException);
			e.Result = JSValue.Null;
		}
	}
	/// <summary>
	/// Saves a behaviour configuration from page JSON and returns {error, reference}. When an
	/// exception is thrown, reference is Guid.Empty and error holds the exception message, so the
	/// page always gets the same shape back.
	/// </summary>
	private void OnSaveBehaviourConfiguration(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
			string text = null;
			var guid = GetGameStatus().BotManager.SaveConfiguration(obj, out text);
			e.Result = JsonConvert.SerializeObject(new
			{
				error = text,
				reference = guid
			});
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("OnWebRequestBehaviourFile".ToLower(), ex);
			e.Result = JsonConvert.SerializeObject(new
			{
				reference = Guid.Empty,
				error = ex.Message
			});
		}
	}
	/// <summary>
	/// Returns the behaviours JSON for the given hunter name, or JS null on failure.
	/// </summary>
	private void OnGetHunterBehaviours(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var text = e.Arguments[0].ToString();
			e.Result = GetGameStatus().BotManager.GetHunterBehavioursJson(text);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("OnWebGetBehaviourMessages".ToLower(), ex);
			e.Result = JSValue.Null;
		}
	}
	/// <summary>
	/// Updates a hunter's behaviours from a message string and an optional array of values.
	/// </summary>
	private void OnUpdateHunterBehaviours(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var message = e.Arguments[0].ToString();
			JSValue[] responseVals = null;
			// The second argument may be JS null. It is cast to JSValue[] only when it is not
			// null; otherwise the manager receives null.
			if (!e.Arguments[1].IsNull)
			{
				responseVals = (JSValue[])e.Arguments[1];
			}
			string text = null;
			GetGameStatus().BotManager.UpdateHunterBehaviours(message, responseVals, out text);
			e.Result = JsonConvert.SerializeObject(new
			{
				error = text
			});
			// The troop refresh runs after e.Result is set, so a failure here still reaches the
			// catch and replaces the result with the error shape.
			UpdateTroops(false);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("OnWebSetExternalData", ex);
			e.Result = JsonConvert.SerializeObject(new
			{
				reference = Guid.Empty,
				error = ex.Message
			});
		}
	}
	/// <summary>
	/// Converts page JSON into an ExternalDataAction and passes it to the bot manager's grid event
	/// handler. Before doing so it logs three stages at debug level: the raw argument, the
	/// deserialized object serialized again, and the converted action. Comparing them shows where a
	/// field was lost during mapping.
	/// </summary>
	private void ForwardExternalData(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var obj = JsonConvert.DeserializeObject<JSON_ExternalDataAction>(e.Arguments[0].ToString());
			var externalDataAction = new ExternalDataAction
			{
				Action = obj.action,
				BehaviourInstanceId = obj.reference,
				Tag = obj.tag,
				Data = obj.returnedValue
			};
			GetGameStatus().BotManager.LogDebug("OnWebSetExternalData data: [{0}]", new object[]
			{
				e.Arguments[0].ToString()
			});
			GetGameStatus().BotManager.LogDebug("OnWebSetExternalData sanitized data: [{0}]", new object[]
			{
				JsonConvert.SerializeObject(obj)
			});
			GetGameStatus().BotManager.LogDebug("OnWebSetExternalData processed data: [{0}]", new object[]
			{
				JsonConvert.SerializeObject(externalDataAction)
			});
			GetGameStatus().BotManager.HandleGridEvent(externalDataAction);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("OnWebSetExternalData".ToLower(), ex);
		}
	}
	/// <summary>
	/// Pushes the reserved player names to the page through CallFunction instead of returning them
	/// in e.Result.
	/// </summary>
	private void GetReservedPlayers(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			CallFunction("functions", "updateReservedPlayersList", new[]
			{
				JsonConvert.SerializeObject(from t in GetGameStatus().MyTroopsManager.GetReservedPlayers()
				select new
				{
					name = t.Name,
					confirmations = t.Confirmations,
					isReady = t.IsReady
				})
			});
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("GetTroopReservationList_method", innerException);
		}
	}
	/// <summary>
	/// The out string from ReservePlayerName is what the page receives.
	/// </summary>
	private void OnReservePlayerName(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var playerName = e.Arguments[0].ToString();
			string text;
			GetGameStatus().MyTroopsManager.ReservePlayerName(playerName, out text);
			e.Result = text;
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebReserveTroop", innerException);
		}
	}
	/// <summary>
	/// Copies text to the clipboard on a new thread.
	/// </summary>
	private void OnCopyToClipboard(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var copier = new ClipboardCopier();
			copier.TextToCopy = e.Arguments[0].ToString();
			var thread = new Thread(new ThreadStart(copier.CopyToClipboard));
			// The Windows clipboard API needs a single-threaded apartment thread. Join blocks this
			// handler until the copy has finished.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebOpenBrowser", innerException);
		}
	}
	/// <summary>
	/// Returns the coordinates of the first selected map cell. With nothing selected it falls back
	/// to the cell at 0,0.
	/// </summary>
	private void OnGetSelectedCell(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var cell = ListHelpers.FirstOrDefault<Cell>(GameHost.MapController.GetMap().GetSelected()) ?? GameHost.MapController.GetMap().GetCell(0, 0);
			e.Result = JsonConvert.SerializeObject(new
			{
				x = cell.GetX(),
				y = cell.GetY()
			});
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebSetRawTransactionPath", innerException);
		}
	}
	/// <summary>
	/// Parses the mode name without regard to case. Text that does not parse falls back to
	/// Disabled. The mode is stored as pending on the game status and also sent back out through
	/// SendPathVisibilityMode.
	/// </summary>
	private void SetPathVisibilityMode(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			ClientGameStatus.PathVisibilityMode pendingPathVisibilityMode;
			if (!Enum.TryParse(e.Arguments[0].ToString(), true, out pendingPathVisibilityMode))
			{
				pendingPathVisibilityMode = ClientGameStatus.PathVisibilityMode.Disabled;
			}
			GetGameStatus().PendingPathVisibilityMode = pendingPathVisibilityMode;
			SendPathVisibilityMode(pendingPathVisibilityMode);
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebSetPathVisibility", innerException);
		}
	}
	/// <summary>
	/// Passes the step limit to the path overlay. The value 50 is passed as null and any other
	/// value as it is. For example, 12 becomes SetSelectedIndex(12) and 50 becomes
	/// SetSelectedIndex(null).
	/// </summary>
	private void SetStepLimit(object sender, JavascriptMethodEventArgs e)
	{
		try
		{
			var num = (int)e.Arguments[0];
			var overlay = GameHost.PathOverlay;
			int? argument;
			if (num != 50)
			{
				argument = num;
			}
			else
			{
				argument = null;
			}
			overlay.SetSelectedIndex(argument);
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("OnWebSetMinimumAcceptedConfirmations", innerException);
		}
	}
	private void OnGetSettings(object sender, JavascriptMethodEventArgs e)
	{
		SendSettings(null);
	}
	/// <summary>
	/// Reports the flag that the page sets through MarkReady.
	/// </summary>
	public bool IsReadyFlag()
	{
		return readyFlag;
	}
	public void SetReadyFlag(bool value)
	{
		readyFlag = value;
	}
	private void MarkReady(object sender, JavascriptMethodEventArgs e)
	{
		SetReadyFlag(true);
	}
	/// <summary>
	/// Checks that the selected path names the expected executable, comparing the file name without
	/// regard to case, and that the file exists. JS null in e.Result means success. Either failure
	/// leaves a message string in e.Result, which is also logged as an error.
	/// </summary>
	private void CheckExecutableExists(object sender, JavascriptMethodEventArgs e)
	{
		var text = e.Arguments[0].ToString();
		if (Path.GetFileName(text).ToLower() == "huntercoinmeparasite.exe")
		{
			if (File.Exists(text))
			{
				e.Result = JSValue.Null;
				LogSuccess("searchparasitebinary", "Successfully targeted Parasite.", null);
				return;
			}
			e.Result = "There's no file at that location, please check and try again.";
		}
		else
		{
			e.Result = "The file you are targeting is not HuntercoinMEParasite.exe, please check and try again.";
		}
		// Only the two failure branches reach this point, because the success branch has already
		// returned.
		if (e.Result != JSValue.Null)
		{
			LogError("searchparasitebinary", string.Format("{0}", e.Result.ToString()), null);
		}
	}
	/// <summary>
	/// Expects text such as "1920x1080", split on 'x' into width and height. The result is JS null
	/// if the default adapter lists a mode with that size in SurfaceFormat.Color, and an error
	/// message otherwise. There is no try here, so text without an 'x' or with non-numeric parts
	/// throws from int.Parse or the array index.
	/// </summary>
	private void CheckDisplayMode(object sender, JavascriptMethodEventArgs e)
	{
		var array = e.Arguments[0].ToString().Split(new[]
		{
			'x'
		});
		var num = int.Parse(array[0]);
		var num2 = int.Parse(array[1]);
		foreach (var current in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
		{
			if (current.Format == SurfaceFormat.Color && num == current.Width && num2 == current.Height)
			{
				e.Result = JSValue.Null;
				LogSuccess("searchresolution", "Successfully found resolution.", null);
				return;
			}
		}
		e.Result = "Invalid resolution detected. Please read the instructions on this page.";
		LogError("searchresolution", e.Result.ToString(), null);
	}
	/// <summary>
	/// Opens a file picker for the daemon executable on the dialog's own thread. The context
	/// carries the callback arguments and the dialog into the OnDialogClosed handler, which runs
	/// when a file is selected.
	/// </summary>
	private void ShowDaemonFilePicker(object sender, JavascriptMethodEventArgs e)
	{
		var context = new FilePickerContext();
		context.Args = e;
		context.Dialog = new FileDialogHelper(GameHost.GetForm());
		context.Dialog.SetFilter("Search for Huntercoin QT or Daemon...");
		// Reading the directory of the stored daemon path can throw, for example when the path is
		// missing. Any such exception is ignored and handled by the check that follows.
		try
		{
			context.Dialog.SetInitialDirectory(Path.GetDirectoryName(GameHost.GameSettings.DaemonPath));
		}
		catch (Exception)
		{
		}
		// If the initial directory does not exist, the application's Data folder is used instead.
		if (!Directory.Exists(context.Dialog.GetInitialDirectory()))
		{
			context.Dialog.SetInitialDirectory(AppFolders.GetFolderPath(AppFolders.Folders.Data));
		}
		context.Dialog.AddFileSelectedHandler(new EventHandler<FileDialogHelper.FileSelectedEventArgs>(context.OnDialogClosed));
		context.Dialog.ShowDialogOnThread("HuntercoinME");
	}
	/// <summary>
	/// Calls the page's setup-wallet function with no arguments.
	/// </summary>
	public void SendStartup()
	{
		try
		{
			CallFunction("functions", "receiveSetupWalletModalData", new string[0]);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("SendSetupWalletModalResponse".ToLower(), ex);
		}
	}
	/// <summary>
	/// Refreshes the whole display for a new round, in this order: log the round number, redraw the
	/// tooltip for the selected cell, update targeted hunters, update troops, then show player
	/// messages.
	/// </summary>
	public void RefreshPlayerList()
	{
		LogInfo("readyforoutput".ToLower(), string.Format("textusage_{0}", GetGameStatus().GameStatus.RoundNumber), null);
		PushCellTooltip(ListHelpers.FirstOrDefault<Cell>(GameHost.MapController.GetMap().GetSelected()), null);
		UpdateTargetedHunters(false);
		UpdateTroops(false);
		try
		{
			var players = GetGameStatus().PlayersOnMap;
			// Only players whose message was set in the current round are shown, using the last
			// block date.
			ShowPlayerMessages(players.Where(player => player.msg != null && player.msg_block == GetGameStatus().GameStatus.RoundNumber).ToList(), GetGameStatus().LastBlockDate);
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("readyforoutput_method", innerException);
		}
	}
	/// <summary>
	/// LogInfo, LogSuccess, LogNotice and LogError differ only in the category they pass to
	/// AddLogMessage. Each one also shows the message on the map, but only while the game is not
	/// running. The AddLogMessage call is skipped if CallFunction throws.
	/// </summary>
	public void LogInfo(string name, string message, string image)
	{
		try
		{
			if (!IsGameRunning())
			{
				CallFunction("functions", "addGeneralMessageToHuntercoinMap", new[]
				{
					JsonConvert.SerializeObject(
					new
					{
						name = name,
						message = message
					}).ToString()
				});
			}
			AddLogMessage(DateTime.Now, "debug", message, image);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("WriteDebugMessage".ToLower(), ex);
		}
	}
	public void LogSuccess(string name, string message, string image)
	{
		try
		{
			if (!IsGameRunning())
			{
				CallFunction("functions", "addGeneralMessageToHuntercoinMap", new[]
				{
					JsonConvert.SerializeObject(new
					{
						name = name,
						message = message
					}).ToString()
				});
			}
			AddLogMessage(DateTime.Now, "system", message, image);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("WriteSystemMessage".ToLower(), ex);
		}
	}
	public void LogNotice(string name, string message, string image)
	{
		try
		{
			if (!IsGameRunning())
			{
				CallFunction("functions", "addGeneralMessageToHuntercoinMap", new[]
				{
					JsonConvert.SerializeObject(new
					{
						name = name,
						message = message
					}).ToString()
				});
			}
			AddLogMessage(DateTime.Now, "message", message, image);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("LogDebug".ToLower(), ex);
		}
	}
	public void LogError(string name, string message, string image)
	{
		try
		{
			if (!IsGameRunning())
			{
				CallFunction("functions", "addGeneralMessageToHuntercoinMap", new[]
				{
					JsonConvert.SerializeObject(new
					{
						name = name,
						message = message
					}).ToString()
				});
			}
			AddLogMessage(DateTime.Now, "error", message, image);
		}
		catch (Exception ex)
		{
			GameHost.LogMessageException("LogError".ToLower(), ex);
		}
	}
	/// <summary>
	/// Signals readiness, reloads the wallet's transactions and addresses, and sends both as JSON
	/// to the page's address-book panel. RequestPlayerList runs from the finally block, so the
	/// player list is requested even when loading or sending fails.
	/// </summary>
	public void PushWalletData()
	{
		try
		{
			try
			{
				SendKeyValue("readyforoutput", "Ready");
				// Transactions and addresses are loaded before they are serialized, so the page
				// receives the data as just reloaded.
				GameHost.Wallet.LoadTransaction();
				GameHost.Wallet.LoadMyAddresses();
				var panelName = "Settings_AddressBook";
				var functionName = "panel-send";
				var array = new string[2];
				array[0] = JsonConvert.SerializeObject(GameHost.Wallet.MyTransactions).ToString();
				array[1] = JsonConvert.SerializeObject(GameHost.Wallet.MyAddresses);
				CallFunction(panelName, functionName, array);
			}
			catch (Exception ex)
			{
				GameHost.LogMessageException("OnWebGetPlayers", ex);
			}
		}
		finally
		{
			RequestPlayerList();
		}
	}
	/// <summary>
	/// Sends the page a tooltip for a map cell listing its loot, coordinates and hunters. The
	/// hunter argument only supplies callerHunterName.
	/// </summary>
	public void PushCellTooltip(Cell cell, Hunter hunter)
	{
		try
		{
			// With no cell, the "HuntersDrained" paths are removed and no tooltip is sent.
			if (cell == null)
			{
				GameHost.PathOverlay.RemovePathsNamed("HuntersDrained");
				return;
			}
			// An empty cell also removes those paths, but its tooltip is still sent, with an empty
			// hunter list.
			if (cell.Hunters.Count == 0)
			{
				GameHost.PathOverlay.RemovePathsNamed("HuntersDrained");
			}
			var lootUsage = cell.LootValue;
			var s = cell.GetY();
			var s2 = cell.GetX();
			var fullName = hunter != null ? hunter.FullName : null;
			var hunters = cell.Hunters;
			CallFunction("functions", "addTooltipToHuntercoinMap", new[]
			{
				JsonConvert.SerializeObject(new
				{
					lootUsage = lootUsage,
					y = s,
					x = s2,
					callerHunterName = fullName,
					hunters = hunters.Select(h => new
					{
						hunter = h.FullName,
						color = h.Player.color,
						loot = h.loot,
						isStunned = (h.Waypoints != null),
						isGeneral = h.IsGeneral
					})
				}).ToString()
			});
		}
		catch (Exception innerException)
		{
			GameHost.LogMessageException("Panel_Map_MouseUp", innerException);
		}
	}
}
