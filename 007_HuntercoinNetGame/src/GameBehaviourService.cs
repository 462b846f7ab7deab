/*
 * Connects the running game to the loaded behaviour plugins. On each block update it converts the
 * player's teams, enemy players, items and map cells into SDK model objects, then runs the
 * behaviours on a background task. It also serves the calls that behaviours make back into the
 * game: moving hunters, queuing transactions, computing paths, looking up enemies, logging and
 * showing GUI messages, mostly by delegating to the troops manager, the two path helpers and the
 * message panel. Hunter-to-behaviour assignments are kept in a JSON file in the behaviours folder;
 * it is read on the first processed block and rewritten after changes. InitializeBehaviours must
 * run before block processing and before any call that uses the map, path helpers, logger or
 * behaviour manager. Countdown events switch block processing off and back on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Awesomium.Core;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.ClientServer.Debugger;
using HuntercoinME.ClientServer.RemoteDebugger.Arguments;
using HuntercoinME.ClientServer.RemoteDebugger.Contracts;
using HuntercoinNetGame.Entity;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.ScsServices.Service;
using Microsoft.Xna.Framework;
using Mithril.Core.EventAggregator;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Vereyon.Web;
using Path = HuntercoinME.Behaviour.SDK.Model.Path;
using Hunter = HuntercoinME.Behaviour.SDK.Model.Hunter;
using Heart = HuntercoinME.Behaviour.SDK.Model.Heart;
using Loot = HuntercoinME.Behaviour.SDK.Model.Loot;
using Bank = HuntercoinME.Behaviour.SDK.Model.Bank;
using Team = HuntercoinME.Behaviour.SDK.Model.Team;

public sealed class GameBehaviourService : MarshalByRefObject, IEventHandler<CountdownStartedEvent>, IEventHandler<CountdownEndedEvent>,
	IEventHandler<HunterPendingEvent>, IEventHandler<PendingNameClearedEvent>, IExplicitLogger, IGameBehaviourService, IDisposable {
	#region Fields
	/// <summary>
	/// Created in InitializeBehaviours with this service passed in. It holds the teams, the
	/// configurations and the current execution context (block height, team, hunter, behaviour)
	/// that LogDebug and LogError attach to remote log messages.
	/// </summary>
	private BehavioursManager behavioursManager;
	/// <summary>
	/// The instance created here is replaced in the constructor by one configured for
	/// ShowGUIMessage.
	/// </summary>
	private HtmlSanitizer htmlSanitizer = new HtmlSanitizer();
	/// <summary>
	/// Used both to subscribe to the countdown and pending-name events and to publish hunter chat
	/// messages.
	/// </summary>
	private IPublishers eventPublisher = Mithril.Core.EventAggregator.EventAggregator.Default;
	private MainGame game;
	/// <summary>
	/// Source of the players on the map, hearts, loots, banks and block dates used to build each
	/// block's snapshot.
	/// </summary>
	private ClientGameStatus gameStatus;
	/// <summary>
	/// Taken from gameStatus.MyTroopsManager at construction. Every move, transaction and
	/// queued-update call from behaviours goes through it.
	/// </summary>
	private HunterCoordinator troopsManager;
	/// <summary>
	/// Set in InitializeBehaviours; GetSpawnCoordinate reads its width and height.
	/// </summary>
	private HuntGrid mapModel;
	/// <summary>
	/// Assigned only in SetupLogger, so it stays null until InitializeBehaviours has run.
	/// </summary>
	private Logger logger;
	private IScsServiceApplication remoteDebuggerServer;
	/// <summary>
	/// Non-null only after StartDebugServer has succeeded. The logging methods test it to decide
	/// whether to send messages to debugger clients.
	/// </summary>
	private RemoteDebuggerService remoteDebuggerService;
	/// <summary>
	/// Simplifies routes into waypoints and expands waypoints into step paths. ComputePath and
	/// GetHunterPath feed it the routes found by collisionHelper.
	/// </summary>
	private LinePathBuilder pathfinder;
	private PathFinder collisionHelper;
	/// <summary>
	/// Cleared by the first RunBehaviours call, so the saved hunter assignments are loaded only
	/// once.
	/// </summary>
	private bool isFirstTime = true;
	private bool isDisposed;
	private bool isRunning;
	/// <summary>
	/// Set false by CountdownStartedEvent and true by CountdownEndedEvent. ProcessBlockUpdate does
	/// nothing while it is false.
	/// </summary>
	private bool isEnabled;
	#endregion
	#region Constructors
	/// <summary>
	/// Enables processing and subscribes to the four events before the game fields are stored. The
	/// behaviour manager, map, path helpers and logger still need InitializeBehaviours.
	/// </summary>
	public GameBehaviourService(MainGame mainGame, ClientGameStatus status) {
		SetEnabled(true);
		TurnEventsOn();
		game = mainGame;
		gameStatus = status;
		troopsManager = gameStatus.MyTroopsManager;

		// Only these four CSS properties survive sanitizing in ShowGUIMessage. The list tags are
		// allowed but removed when empty, and br is allowed.
		htmlSanitizer = HtmlSanitizerFluentHelper.AllowCss(new HtmlSanitizer(), "color", "font-weight", "text-align", "font-style");
		htmlSanitizer.Tag("li").RemoveEmpty();
		htmlSanitizer.Tag("ol").RemoveEmpty();
		htmlSanitizer.Tag("ul").RemoveEmpty();
		htmlSanitizer.Tag("br");
	}
	#endregion

	public bool IsRunning() {
		return isRunning;
	}

	public bool IsEnabled() {
		return isEnabled;
	}

	public void SetEnabled(bool enabled) {
		isEnabled = enabled;
	}

	/// <summary>
	/// Both path helpers wrap the same map instance, so the map is read first. The logger is set up
	/// before the manager is created with this service, so LogDebug and LogError have a logger by
	/// then.
	/// </summary>
	public void InitializeBehaviours() {
		mapModel = game.MapController.GetMap();
		collisionHelper = new PathFinder(mapModel);
		pathfinder = new LinePathBuilder(mapModel);

		SetupLogger(game.GameSettings.DebugEnabled);

		// Behaviours/plugins
		behavioursManager = new BehavioursManager(this);
		behavioursManager.ScanBehavioursFolder(AppFolders.GetFolderPath(AppFolders.Folders.Behaviours));
		// Configurations are loaded from a file in the same folder, after the scan of behaviour
		// assemblies.
		string pathToConfigFile = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Behaviours), GlobalSettings.BehavioursConfigurationFilename);
		behavioursManager.LoadConfigurationFromFile(pathToConfigFile);
	}

	/// <summary>
	/// Returns at once while a countdown has disabled processing. The snapshot is built and timed
	/// on the caller's thread; only running the behaviours moves to a task.
	/// </summary>
	public void ProcessBlockUpdate(GameStateManager blockUpdate) {
		if (!IsEnabled()) {
			return;
		}

		try {
			var stopwatch = Stopwatch.StartNew();
			var map = game.MapController.GetMap();

			// The models and other objects are created here as to not slow down the game and only create
			// them when needed.
			var myTeams =
				gameStatus.MyTroopsManager.GetUserPlayers()
					.Select(GetModelMyTeamFromUserPlayer)
					.ToList();

			// Height is the round number. IsDisaster is true when RoundNumber minus
			// SecondsRemaining is at most 50; for example, 120 and 80 give 40, so it is true.
			// MyDeadHunters flattens every team's dead-hunter list. Enemies are all players on the
			// map not marked as own. MapCells holds one array per map row, each built by
			// ToMapCell.
			var gameState = new GameState {
				Height = blockUpdate.RoundNumber,
				IsDisaster = blockUpdate.RoundNumber - blockUpdate.SecondsRemaining <= 50,
				LastDisaster = blockUpdate.SecondsRemaining,
				LoadTime = gameStatus.LastLoadedBlockDate - gameStatus.LastBlockDate,
				MyDeadTeams = gameStatus.MyTroopsManager.GetKilledPlayerNames().ToList(),
				MyDeadHunters = myTeams.SelectMany(x => x.MyDeadHunters, (_, dh) => dh).ToList(),

				Enemies = gameStatus.PlayersOnMap.Where(px => !px.IsOwnPlayer).Select(GetModelTeamFromPlayer).ToList(),
				Hearts = gameStatus.Hearts.Select(h => new Heart(h.x, h.y)).ToList(),
				Loots = gameStatus.Loots.Select(l => new Loot(l.x, l.y, l.amount)).ToList(),
				Banks = gameStatus.Banks.Select(b => new Bank(b.x, b.y, b.life)).ToList(),

				MapCells = map.rows.Select(row => row.Entries.Select(ToMapCell).ToArray()).ToArray()
			};

			// This stopwatch measures only the snapshot build; RunBehaviours restarts the same
			// instance to time behaviour processing.
			stopwatch.Stop();
			((IExplicitLogger) this).LogDebugExplicit(blockUpdate.RoundNumber, null, null, null, "BLOCK_{1}_STATE_PREPARED! ({0})", new object[] {stopwatch.Elapsed, blockUpdate.RoundNumber});

			// The task runs on the thread pool, so this method returns before the behaviours
			// finish. Faults of the task are handed to TaskExtensions.ObserveFaults.
			TaskExtensions.ObserveFaults(Task.Factory.StartNew(() => RunBehaviours(blockUpdate, stopwatch, myTeams, gameState)));
		}
		catch (Exception) {
			throw;
		}
	}

	private void RunBehaviours(GameStateManager blockUpdate, Stopwatch stopwatch, List<MyTeam> myTeams, GameState gameState) {
		// The manager gets this block's teams before the first-time JSON load. The load's
		// FindMyHunter lookups search the manager's MyTeams.
		behavioursManager.UpdateGameStatus(myTeams, gameState);

		// The saved assignments are loaded and the file is rewritten straight away. Hunters that
		// were not found, or that ended up with no behaviours, drop out of the rewritten file.
		if (isFirstTime) {
			isFirstTime = false;
			LoadMyTeamsBehavioursFromJson();
			SaveMyTeamsBehavioursToJson();
		}

		// Render-pending is set around processing. The finally block clears it and refreshes the
		// troops even when ProcessBehaviours throws.
		game.MessagePanel.SetRenderPending(true);
		try {
			stopwatch.Restart();
			behavioursManager.ProcessBehaviours();
		}
		finally {
			stopwatch.Stop();
			((IExplicitLogger) this).LogDebugExplicit(blockUpdate.RoundNumber, null, null, null, "BLOCK_{1}_PROCESSED! ({0})", new object[] {stopwatch.Elapsed, blockUpdate.RoundNumber});
			game.MessagePanel.SetRenderPending(false);
			game.MessagePanel.UpdateTroops(false);
		}
	}

	/// <summary>
	/// FileMode.Create truncates any existing file. Each entry carries HunterName,
	/// BehavioursEnabled and a Btas array of BehaviourId and BehaviourName, which are the keys
	/// LoadMyTeamsBehavioursFromJson reads. Failures are logged, not rethrown.
	/// </summary>
	private void SaveMyTeamsBehavioursToJson() {
		try {
			string filePath = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Behaviours), GlobalSettings.BehavioursHunterConfigurationFilename);
			using (FileStream fileStream = File.Open(filePath, FileMode.Create)) {
				using (StreamWriter textWriter = new StreamWriter(fileStream)) {
					using (JsonWriter jsonWriter = new JsonTextWriter(textWriter)) {
						// Human readable
						jsonWriter.Formatting = Formatting.Indented;

						var serializer = new JsonSerializer();

						// Hunters of all own teams are flattened, and only those with at least one
						// behaviour are written. A disabled flag on a hunter without behaviours is
						// therefore not persisted.
						var groups =
							behavioursManager.MyTeams.SelectMany(myt => myt.Hunters, (_, myh) => myh)
								.Where(x => x.Behaviours.Count > 0).Select(g => new {
									HunterName = g.Name
									,
									BehavioursEnabled = g.BehavioursEnabled
									,
									Btas = g.Behaviours.Select(b => new {
										BehaviourId = b.ConfigurationReferenceId
										, BehaviourName = b.ConfigurationReferenceName
									}),
								});

						serializer.Serialize(jsonWriter, groups);

						LogDebug("Behaviour configurations for all hunters scanned!");
					} // end using jsonWriter
				}
			}
		} catch (Exception e) {
			LogError("Problem while generating hunter & behaviour hunters!", e);
		}
	}

	/// <summary>
	/// A missing file returns quietly. Each top-level array element is one hunter entry. Unknown
	/// hunters are logged and skipped.
	/// </summary>
	private void LoadMyTeamsBehavioursFromJson() {
		try {
			LogDebug("Loading configurations from json file");

			string filePath = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Behaviours), GlobalSettings.BehavioursHunterConfigurationFilename);
			if (!File.Exists(filePath)) return;

			using (FileStream fileStream = File.Open(filePath, FileMode.Open)) {
				using (StreamReader textReader = new StreamReader(fileStream)) {
					using (JsonReader jsonReader = new JsonTextReader(textReader)) {
						JToken data = JToken.ReadFrom(jsonReader);

						foreach (JToken myhunter in data.Children()) {
							string hname = (string) myhunter["HunterName"];

							MyHunter foundHunter = FindMyHunter(hname);

							bool behavioursEnabled;
							// A JSON boolean cast to string becomes "True" or "False", which
							// bool.TryParse accepts. A missing or unparsable value enables
							// behaviours.
							if (!bool.TryParse((string) myhunter["BehavioursEnabled"], out behavioursEnabled))
								behavioursEnabled = true;

							if (foundHunter != null) {
								foundHunter.BehavioursEnabled = behavioursEnabled;
								// Load the behaviours for the hunter
								if (myhunter["Btas"] != null) {
									var behaviours = myhunter["Btas"].Children();
									foreach (var bt in behaviours) {
										// Guid.Parse throws on a malformed id outside the inner
										// try. The outer catch then takes it, and the remaining
										// entries of the file are not processed.
										Guid behaviourId = Guid.Parse((string) bt["BehaviourId"]);
										string behaviourName = (string) bt["BehaviourName"];
										try {
											// Only the id selects the configuration; the stored
											// name is used just for the log message.
											var configuration = behavioursManager.BehavioursConfigurations.FirstOrDefault(x => x.Id == behaviourId);
											if (configuration != null) {
												// Assignment goes by hunter name. A failure for one
												// behaviour is logged and the loop goes on to the
												// next one.
												behavioursManager.AssignBehaviour(foundHunter.Name, configuration);
											} else {
												LogDebug("Not Found!!! Skipping assigning behaviour {0} ({1})", behaviourId, behaviourName);
											}
										} catch (Exception exception) {
											if (hname != null) {
												LogError("Problem while assigning the behaviour {0} to hunter {1}", exception, behaviourId, hname);
											} else {
												LogError("Problem while loading json configuration for behaviours!", exception);
											}
										}
									}
								}
							} else {
								LogDebug("Hunter '{0}' not found! Skipping configuration loading..", hname);
							}
						}

						LogDebug("All configurations loaded from json!");
					}
				}
			}
		} catch (Exception e1) {
			LogError("Problem while loading json configuration for behaviours!", e1);
		}
	}

	/// <summary>
	/// Waypoints is a flat array of x,y pairs. For example, [3,4,7,8,9] gives (3,4) and (7,8), and
	/// the unpaired last value is ignored. Null is returned when there are no waypoints; callers
	/// then keep NextPosition at the current position.
	/// </summary>
	private CoordinateList GetCoordinateList(HuntercoinNetGame.Entity.Hunter hunter) {
		if (hunter.Waypoints != null) {
			var coordinates = new CoordinateList();
			for (int i = 0; i < hunter.Waypoints.Length - 1; i += 2) {
				coordinates.Add(new Coordinate((short) hunter.Waypoints[i], (short) hunter.Waypoints[i + 1]));
			}
			return coordinates;
		}
		return null;
	}

	private Point ToPoint(Coordinate coordinate) {
		return new Point(coordinate.X, coordinate.Y);
	}

	/// <summary>
	/// Only the first waypoint is used, so CurrentWaypoints must hold at least one entry. The
	/// starting position is passed along with the current position.
	/// </summary>
	public Coordinate ComputeNextPosition(Hunter hunter) {
		var start = new Vector2(hunter.StartingPosition.X, hunter.StartingPosition.Y);
		var current = new Vector2(hunter.CurrentPosition.X, hunter.CurrentPosition.Y);
		var firstWaypoint = new Vector2(hunter.CurrentWaypoints[0].X, hunter.CurrentWaypoints[0].Y);
		// AdvanceAlongPath updates start and current through ref. The advanced current value,
		// truncated to short, is the result.
		pathfinder.AdvanceAlongPath(ref start, ref current, new List<Vector2> {firstWaypoint});
		return new Coordinate((short) current.X, (short) current.Y);
	}

	/// <summary>
	/// True only when some hunter of the team has at least one behaviour assigned; an unknown team
	/// gives false.
	/// </summary>
	public bool TeamHasHunters(string teamName) {
		var team = behavioursManager.MyTeams.FirstOrDefault(x => x.Name == teamName);
		if (team != null) {
			return team.Hunters.Any(h => h.Behaviours.Count > 0);
		}
		return false;
	}

	public bool IsTeamBehavioursEnabled(string teamName) {
		var team = behavioursManager.MyTeams.FirstOrDefault(t => t.Name == teamName);
		return team != null && team.BehavioursEnabled;
	}

	public void SetTeamBehavioursEnabled(string teamName, bool enabled) {
		var team = behavioursManager.MyTeams.FirstOrDefault(x => x.Name == teamName);
		if (team != null) {
			team.BehavioursEnabled = enabled;
			LogDebug("Behaviours {0} for team {1}", enabled ? "enabled" : "disabled", teamName);
		}
	}

	public void SetHunterBehavioursEnabled(string hunterName, bool enabled) {
		// The team is found from the hunter name through Player.GetPlayerName. The JSON file is
		// rewritten only when the hunter exists.
		var team = behavioursManager.MyTeams.FirstOrDefault(t => t.Name == Player.GetPlayerName(hunterName));
		if (team != null) {
			var hunter = team.Hunters.FirstOrDefault(h => h.Name == hunterName);
			if (hunter != null) {
				hunter.BehavioursEnabled = enabled;
				LogDebug("Behaviours {0} for hunter {1}", enabled ? "enabled" : "disabled", hunterName);
				SaveMyTeamsBehavioursToJson();
				return;
			}
			LogDebug("Hunter '{0}' not found!", hunterName);
			return;
		}
		LogDebug("Team of hunter '{0}' not found!", hunterName);
	}

	/// <summary>
	/// An empty Id means a new configuration, which gets a fresh Guid and is added. Any other Id
	/// must already exist, or the update fails. For a SingleConfiguration behaviour, when both
	/// manager checks pass, the save is refused unless the configuration already has an id the
	/// manager reports for that behaviour name. On success the whole configuration set is written
	/// to the configuration file. Every failure returns Guid.Empty with error set.
	/// </summary>
	public Guid SaveConfiguration(JObject json, out string error) {
		try {
			var configuration = BehaviourConfiguration.Parse(json);
			var definition = behavioursManager.GetBehaviourDefinition(configuration.BehaviourName);
			if (definition.SingleConfiguration && behavioursManager.IsGenericConfigurationActive(configuration) && behavioursManager.ExistsGenericBehaviourInstance(definition.Name)) {
				if (configuration.Id == Guid.Empty || !behavioursManager.ExistsGenericBehaviourInstance(definition.Name, configuration.Id)) {
					error = string.Format("Behaviour {0} allows only one active configuration", configuration.BehaviourName);
					return Guid.Empty;
				}
			}

			if (configuration.Id == Guid.Empty) {
				configuration.Id = Guid.NewGuid();
				behavioursManager.AddConfiguration(configuration);
			} else if (!behavioursManager.UpdateConfiguration(configuration)) {
				error = string.Format("Configuration {0} not found", configuration.Id);
				return Guid.Empty;
			}

			string pathToConfigFile = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Behaviours), GlobalSettings.BehavioursConfigurationFilename);
			behavioursManager.SaveBehavioursConfigurationsToFile(pathToConfigFile);
			error = null;
			return configuration.Id;
		} catch (Exception e) {
			error = e.Message;
			LogError("Problem while saving behaviour configuration: {0}", e, error);
			return Guid.Empty;
		}
	}

	/// <summary>
	/// The configuration file is rewritten only when the manager actually removed the id.
	/// Exceptions are returned as the error message without being logged.
	/// </summary>
	public bool RemoveConfiguration(Guid id, out string error) {
		error = null;
		try {
			if (behavioursManager.RemoveConfiguration(id)) {
				string pathToConfigFile = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Behaviours), GlobalSettings.BehavioursConfigurationFilename);
				behavioursManager.SaveBehavioursConfigurationsToFile(pathToConfigFile);
				return true;
			}
			error = "Configuration not found";
			return false;
		} catch (Exception e) {
			error = e.Message;
			return false;
		}
	}

	/// <summary>
	/// An unknown team yields an info object with default values. Assigned behaviours are keyed by
	/// configuration id, with the instance details as values.
	/// </summary>
	public TeamBehaviourInfo GetTeamBehaviourInfo(string teamName) {
		var info = new TeamBehaviourInfo();
		var team = behavioursManager.MyTeams.FirstOrDefault(t => t.Name == teamName);
		if (team != null) {
			info.BehavioursEnabled = team.BehavioursEnabled;
			info.HuntersBehaviourInfo = team.Hunters.Select(h => new HunterBehaviourInfo {
				AssignedBehaviours = h.Behaviours.ToDictionary(b => b.ConfigurationReferenceId, b => b.GetInstanceDetails()),
				Name = h.Name,
				BehavioursEnabled = h.BehavioursEnabled
			}).ToList();
		}
		return info;
	}

	/// <summary>
	/// behaviourIds is the full desired list in execution order. Behaviours not in it are removed,
	/// missing ones are assigned, and the list is then reordered. For example, current [A,B] and
	/// requested [C,A] removes B, adds C and ends as [C,A] with ExecutionOrder 0 and 1. A null
	/// array removes every behaviour. A malformed id, or an id with no configuration, throws into
	/// the outer catch.
	/// </summary>
	public void UpdateHunterBehaviours(string hunterName, JSValue[] behaviourIds, out string error) {
		try {
			error = null;
			var teamName = Player.GetPlayerName(hunterName);
			var hunter = behavioursManager.MyTeams
				.Where(t => t.Name == teamName)
				.Select(t => t.Hunters.Where(h => h.Name == hunterName).FirstOrDefault())
				.FirstOrDefault();

			var assignedIds = new List<Guid>();
			if (behaviourIds != null) {
				assignedIds = behaviourIds.Select(v => Guid.Parse(v.ToString())).ToList();
			}

			if (hunter != null) {
				var toRemove = hunter.Behaviours.Where(b => !assignedIds.Contains(b.ConfigurationReferenceId)).ToList();
				foreach (var behaviour in toRemove) {
					behavioursManager.RemoveAssignedBehaviour(hunter, behaviour);
				}

				var toAdd = assignedIds.Where(id => !hunter.Behaviours.Select(b => b.ConfigurationReferenceId).Contains(id)).ToList();
				foreach (var id in toAdd) {
					var configuration = behavioursManager.BehavioursConfigurations.First(c => c.Id == id);
					// A failed assignment is appended to error and assignment goes on. The failed
					// configuration is simply absent from the final order.
					try {
						behavioursManager.AssignBehaviour(hunter.Name, configuration);
					} catch (Exception e) {
						var message = string.Format("Problem while assigning configuration {0}. ", configuration.ConfigurationName);
						error = (error ?? string.Empty) + message;
						LogError(message, e);
						game.LogMessageException(message, e);
					}
				}

				// The key selector also writes ExecutionOrder as the position in the requested
				// list. OrderBy keeps equal keys in their existing order.
				var ordered = hunter.Behaviours.OrderBy(b => {
					var index = assignedIds.IndexOf(b.ConfigurationReferenceId);
					b.ExecutionOrder = index;
					return index;
				}).ToList();
				// The same Behaviours list instance is refilled instead of being replaced.
				hunter.Behaviours.Clear();
				hunter.Behaviours.AddRange(ordered);
				SaveMyTeamsBehavioursToJson();
				return;
			}

			error = "Hunter not found";
		} catch (Exception e) {
			error = e.Message;
			LogError("Problem while updating hunter behaviours", e);
			game.LogMessageExceptionWithReport("Problem while updating hunter behaviours", e, true);
		}
	}

	public void PerformBehaviourAction(BehaviourActionRequest request, out string result) {
		behavioursManager.PerformBehaviourAction(request, out result);
	}

	public void HandleGridEvent(ExternalDataAction action) {
		behavioursManager.HandleGenericGridEvent(action);
	}

	/// <summary>
	/// All four subscriptions target this instance, so TurnEventsOff removes them with a single
	/// UnregisterTarget call.
	/// </summary>
	private void TurnEventsOn() {
		eventPublisher.FromAny().Where<HunterPendingEvent>().Notify(this);
		eventPublisher.FromAny().Where<PendingNameClearedEvent>().Notify(this);
		eventPublisher.FromAny().Where<CountdownStartedEvent>().Notify(this);
		eventPublisher.FromAny().Where<CountdownEndedEvent>().Notify(this);
	}

	private void TurnEventsOff() {
		eventPublisher.FromAny().UnregisterTarget(this);
	}

	public void Handle(HunterPendingEvent message) {
		var pending = message.GetPendingUpdate();
		// The update is keyed by the source transaction id, the same id PendingNameClearedEvent
		// later uses to remove it. The hunter's current x and y are passed to ToCoordinates.
		behavioursManager.NewPendingMoveArrived(new HuntercoinME.Behaviour.SDK.Model.PendingNameUpdate(pending.GetSource().txid, pending.GetFullName(), pending.HasValue(), pending.ToCoordinates(message.GetHunter().x, message.GetHunter().y)));
	}

	public void Handle(PendingNameClearedEvent message) {
		behavioursManager.PendingUpdateRemoved(message.GetPendingName().txid);
	}

	/// <summary>
	/// CountdownStartedEvent is handled as the start of a block being applied, and block processing is paused
	/// until the matching CountdownEndedEvent turns it back on.
	/// </summary>
	public void Handle(CountdownStartedEvent message) {
		SetEnabled(false);
		game.LogDebug("BlockApplyStarted!");
	}

	/// <summary>
	/// Re-enables the processing that CountdownStartedEvent turned off.
	/// </summary>
	public void Handle(CountdownEndedEvent message) {
		SetEnabled(true);
		game.LogDebug("BlockApplyEnded!");
	}

	/// <summary>
	/// Copies cell flags and values into the SDK model. BankLife is 0 when the cell has no bank,
	/// and hunters are listed by full name.
	/// </summary>
	private static MapCell ToMapCell(Cell cell) {
		var mapCell = new MapCell(cell.IsWalkable, cell.GetX(), cell.GetY());
		mapCell.SpawnCoinValue = cell.SpawnCoinValue;
		mapCell.CoinValue = cell.CoinValue;
		mapCell.LootValue = cell.LootValue;
		mapCell.HasCrown = cell.HasCrown;
		mapCell.HasHeart = cell.HasHeart;
		mapCell.HasMovingHunters = cell.HasMovingHunters;
		mapCell.HasOwnHunters = cell.IsOwn;
		mapCell.IsSpawnArea = cell.IsSpawnArea;
		mapCell.BankLife = cell.Bank != null ? cell.Bank.life : (short) 0;
		mapCell.Hunters = cell.Hunters.Select(h => h.FullName).ToList();
		return mapCell;
	}

	/// <summary>
	/// Builds the SDK team, then one MyHunter per user hunter with its next position, pending move
	/// and pending marker flag. Index is parsed from the hunter name, so a name that is not a
	/// ushort makes ushort.Parse throw.
	/// </summary>
	private MyTeam GetModelMyTeamFromUserPlayer(UserPlayer up) {
		var p = up.Player;
		var team = new Team {
			Name = p.Name,
			Color = (TeamColor) p.color,
			Poison = p.poison,
			RewardAddress = p.address,
			CoinValue = p.value
		};

		var teamModel = new MyTeam(team, up.Player.HasPendingTransaction, up.IsNew, up.DeadUserHuntersNames.ToList());

		foreach (var uh in up.UserHunters) {
			var h = uh.Hunter;
			// Only items in the Pending state count; queued items are not reported as pending
			// moves or markers.
			var pendingPaths = up.QueuedUpdates.GetPaths()
				.Where(pi => pi.state == MapItemCollection.ItemState.Pending)
				.ToList();
			var pendingMarkers = up.QueuedUpdates.GetMarkers()
				.Where(mi => mi.state == MapItemCollection.ItemState.Pending)
				.ToList();

			var hunter = new Hunter {
				Index = ushort.Parse(h.Name),
				CurrentWaypoints = GetCoordinateList(h),
				Loot = h.loot,
				CurrentPosition = new Coordinate(h.x, h.y),
				InSpawnArea = h.stay_in_spawn_area,
				StartingPosition = new Coordinate(h.fromX, h.fromY),
				Team = team
			};

			hunter.NextPosition = hunter.CurrentWaypoints != null
				? ComputeNextPosition(hunter)
				: hunter.CurrentPosition;

			// Takes the first pending path whose Name equals the hunter index as text; for
			// example, index 3 matches a path named "3". pendingMove stays null when none matches.
			var pendingQueuedMove = pendingPaths
				.Select(pm => new {pm, hunterIndex = hunter.Index.ToString()}) // Add the hunterIndex prop to the object
				.Where(pm2 => pm2.pm.Name == pm2.hunterIndex)
				.FirstOrDefault();

			var pendingMove = pendingQueuedMove != null
				? new PendingMove {
					Waypoints =
						pendingQueuedMove.pm.points.Select(pt => new Coordinate((short) pt.X, (short) pt.Y)).ToList()
				}
				: null;

			var teamHunter = new MyHunter(hunter, uh.IsNew, uh.Hunter.FullName, teamModel,
				pendingMarkers.Exists(pm => pm.Name == hunter.Index.ToString()),
				pendingMove,
				uh.EnemiesNear);

			teamModel.Hunters.Add(teamHunter);
		}

		return teamModel;
	}

	/// <summary>
	/// Performs the same hunter conversion as GetModelMyTeamFromUserPlayer, but for other players
	/// and without pending paths or markers.
	/// </summary>
	private Team GetModelTeamFromPlayer(Player p) {
		var team = new Team {
			Name = p.Name,
			Color = (TeamColor) p.color,
			Poison = p.poison,
			RewardAddress = p.address,
			CoinValue = p.value
		};

		foreach (var h in p.Hunters) {
			var hunter = new Hunter {
				Index = ushort.Parse(h.Name),
				CurrentWaypoints = GetCoordinateList(h),
				Loot = h.loot,
				CurrentPosition = new Coordinate(h.x, h.y),
				InSpawnArea = h.stay_in_spawn_area,
				StartingPosition = new Coordinate(h.fromX, h.fromY),
				Team = team
			};

			hunter.NextPosition = hunter.CurrentWaypoints != null
				? ComputeNextPosition(hunter)
				: hunter.CurrentPosition;

			team.Hunters.Add(hunter);
		}

		return team;
	}

	#region Remote debugger

	/// <summary>
	/// Always writes to the file logger and, when a debugger is attached, also sends the message.
	/// The context is passed in explicitly instead of being read from the manager, so
	/// ProcessBlockUpdate and RunBehaviours can log outside any behaviour execution.
	/// </summary>
	void IExplicitLogger.LogDebugExplicit(int lastBlockHeight, string argPlayer, string argHunter, string argBehaviour, string argMessage, object[] argParams) {
		logger.Debug(argMessage, argParams);
		if (remoteDebuggerService != null) {
			remoteDebuggerService.SendLogMessage(LogMessage
				.Debug(argMessage, argParams)
				.SetBlockHeight(lastBlockHeight)
				.SetPlayer(argPlayer)
				.SetHunter(argHunter)
				.SetBehaviour(argBehaviour)
			);
		}
	}

	void IExplicitLogger.LogErrorExplicit(int lastBlockHeight, string argPlayer, string argHunter, string argBehaviour, Exception exception, string message, object[] messageParams) {
		// With an exception, the message is formatted first and logged together with the
		// exception; without one, formatting is left to NLog.
		if (exception != null) {
			logger.Error(string.Format(message, messageParams), exception);
		} else {
			logger.Error(message, messageParams);
		}

		if (remoteDebuggerService != null) {
			remoteDebuggerService.SendLogMessage(LogMessage
				.Error(exception, message, messageParams)
				.SetBlockHeight(lastBlockHeight)
				.SetPlayer(argPlayer)
				.SetHunter(argHunter)
				.SetBehaviour(argBehaviour)
			);
		}
	}
	#endregion

	/// <summary>
	/// Two file targets in the Log folder are archived daily by date, with three archives kept. The
	/// Debug rule sets a minimum level, so Debug.log also receives errors, and it is added only
	/// when debugging is enabled. Error.log is always configured. The targets are added to an
	/// existing NLog configuration if there is one.
	/// </summary>
	private void SetupLogger(bool enableDebugLogger) {
		var fileDebug = new FileTarget {
			FileName = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), "Debug.log"),
			KeepFileOpen = true,
			ConcurrentWrites = true,
			ArchiveNumbering = ArchiveNumberingMode.Date,
			MaxArchiveFiles = 3,
			CreateDirs = true,
			ArchiveEvery = FileArchivePeriod.Day,
			ArchiveFileName = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), "{#}.Debug.log"),
			Layout = new SimpleLayout(@"[${longdate} ${threadid} ${uppercase:${level}}]: >>> ${message}${stacktrace}"),
		};

		var fileError = new FileTarget {
			FileName = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), "Error.log"),
			KeepFileOpen = true,
			ConcurrentWrites = true,
			ArchiveNumbering = ArchiveNumberingMode.Date,
			MaxArchiveFiles = 3,
			CreateDirs = true,
			ArchiveEvery = FileArchivePeriod.Day,
			ArchiveFileName = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), "{#}.Error.log"),
			Layout = new SimpleLayout(@"[${longdate} ${threadid} ${uppercase:${level}}]: >>> ${message}${stacktrace}"),
		};

		if (LogManager.Configuration == null) LogManager.Configuration = new LoggingConfiguration();

		LogManager.Configuration.AddTarget("fileTargetDebug", fileDebug);
		LogManager.Configuration.AddTarget("fileTargetError", fileError);

		if (enableDebugLogger) LogManager.Configuration.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, fileDebug));
		LogManager.Configuration.LoggingRules.Add(new LoggingRule("*", LogLevel.Error, fileError));

		// Applies the new rules to loggers that were already created.
		LogManager.ReconfigExistingLoggers();

		// The name "*" is matched by the "*" rules added above.
		logger = LogManager.GetLogger("*");
		logger.Debug(string.Empty);
		logger.Debug("-- HMCMethod START");
		logger.Debug("_________________ HMCMethod");
	}

	/// <summary>
	/// Any earlier server is stopped, with its errors ignored, and the earlier service is dropped.
	/// A new TCP service is then created on the port, and each connecting client is registered with
	/// the service. The port is stored in the settings only after Start succeeds. On failure the
	/// service field is cleared, so logging falls back to the file, and false is returned.
	/// </summary>
	public bool StartDebugServer(int port) {
		#region Create remote debugging
		if (remoteDebuggerServer != null) {
			try {
				remoteDebuggerServer.Stop();
			} catch (Exception) {
			} finally {
				remoteDebuggerServer = null;
			}
		}

		if (remoteDebuggerService != null) {
			remoteDebuggerService = null;
		}

		remoteDebuggerServer = ScsServiceBuilder.CreateService(new ScsTcpEndPoint(port));

		remoteDebuggerService = new RemoteDebuggerService(AppFolders.GetFolderPath(AppFolders.Folders.Behaviours), true, this);

		remoteDebuggerServer.AddService<IRemoteDebuggerService, RemoteDebuggerService>(remoteDebuggerService);
		remoteDebuggerServer.ClientConnected += (sender, e) => {
			remoteDebuggerService.RegisterClient(e.Client);
		};
		#endregion

		try {
			remoteDebuggerServer.Start();

			game.GameSettings.DebugPort = port;

			var message = string.Format("Started debugger service on port {0}", port);
			LogDebug(message);
			game.LogDebug(message);
			return true;
		} catch (System.Net.Sockets.SocketException e) {
			// The service that did not start takes no more logs; they go to the file again.
			remoteDebuggerService = null;
			var message = "Remote debugger could not start";
			LogError(message, e);
			game.LogMessageException(message, e);
			return false;
		} catch (Exception e) {
			remoteDebuggerService = null;
			var message = "Remote debugger could not start";
			LogError(message, e);
			game.LogMessageException(message, e);
			return false;
		}
	}

	/// <summary>
	/// The service is removed before the server stops, and exceptions are swallowed. Both fields
	/// end as null, so LogDebug writes to the file again.
	/// </summary>
	public void StopDebugServer() {
		if (remoteDebuggerServer != null) {
			try {
				remoteDebuggerServer.RemoveService<IRemoteDebuggerService>();
				remoteDebuggerServer.Stop();
			} catch (Exception) {
			} finally {
				remoteDebuggerServer = null;
			}
		}

		if (remoteDebuggerService != null) {
			remoteDebuggerService = null;
		}

		game.LogDebug("Remote debugger service stopped");
	}

	/// <summary>
	/// Event subscriptions are removed only on explicit Dispose. The debug server is stopped in
	/// both paths, and isDisposed makes repeated calls do nothing.
	/// </summary>
	private void DisposeCore(bool disposing) {
		if (!isDisposed) {
			if (disposing) {
				TurnEventsOff();
			}

			StopDebugServer();

			isDisposed = true;
		}
	}

	public void Dispose() { DisposeCore(true); GC.SuppressFinalize(this); }

	~GameBehaviourService() { DisposeCore(false); }

	#region IBehaviourService
	/// <summary>
	/// Sends to the remote debugger instead of the file while one is attached. The context comes
	/// from the manager's current block, team, hunter and behaviour, so the manager must exist by
	/// then.
	/// </summary>
	public void LogDebug(string format, params object[] parameters) {
		if (remoteDebuggerService != null) {
			remoteDebuggerService.SendLogMessage(LogMessage.Debug(format, parameters).SetBlockHeight(behavioursManager.CurrentBlockHeight).SetPlayer(behavioursManager.CurrentExecutingTeam).SetHunter(behavioursManager.CurrentExecutingHunter).SetBehaviour(behavioursManager.CurrentExecutingBehaviour != null ? behavioursManager.CurrentExecutingBehaviour.Name : null));
		} else {
			logger.Debug(format, parameters);
		}
	}

	/// <summary>
	/// Logs an error message with a given exception being optional
	/// </summary>
	/// <param name="message">The message.</param>
	/// <param name="exception">The exception.</param>
	public void LogError(string message, Exception exception, params object[] messageParams) {
		// With an exception the message is formatted before logging. The remote debugger, when
		// attached, receives the message in addition to the file.
		if (exception != null) {
			logger.Error(string.Format(message, messageParams), exception);
		} else {
			logger.Error(message, messageParams);
		}

		if (remoteDebuggerService != null) {
			remoteDebuggerService.SendLogMessage(LogMessage
				.Error(exception, message, messageParams)
				.SetBlockHeight(behavioursManager.CurrentBlockHeight)
				.SetPlayer(behavioursManager.CurrentExecutingTeam)
				.SetHunter(behavioursManager.CurrentExecutingHunter)
				.SetBehaviour(behavioursManager.CurrentExecutingBehaviour != null ? behavioursManager.CurrentExecutingBehaviour.Name : null)
			);
		}
	}

	public bool MoveTo(string hunterName, Coordinate coordinate) { return MoveTo(hunterName, coordinate, false); }

	/// <summary>
	/// An unknown hunter gives false without calling TryMoveHunter.
	/// </summary>
	public bool MoveTo(string hunterName, Coordinate coordinate, bool insert) {
		var hunter = troopsManager.FindUserHunter(hunterName);
		return hunter != null && troopsManager.TryMoveHunter(hunter.Hunter, ToPoint(coordinate), insert);
	}

	/// <summary>
	/// The first coordinate uses the caller's insert flag, and every later one is passed insert
	/// true. The loop stops at the first refused move; earlier moves are not undone here. An empty
	/// list returns true for a known hunter.
	/// </summary>
	public bool MoveTo(string hunterName, List<Coordinate> coordinates, bool insert = false) {
		var hunter = troopsManager.FindUserHunter(hunterName);
		if (hunter == null) {
			return false;
		}

		if (coordinates.Count > 0) {
			bool result = troopsManager.TryMoveHunter(hunter.Hunter, ToPoint(coordinates[0]), insert);
			if (!result) return false;
		}

		for(int i=1; i<coordinates.Count; i++) {
			bool result = troopsManager.TryMoveHunter(hunter.Hunter, ToPoint(coordinates[i]), true);
			if (!result) return false;
		}

		return true;
	}

	public bool Destroy(string hunterName) {
		return troopsManager.QueueHunterUpdate(hunterName);
	}

	/// <summary>
	/// The colour is passed as its byte value. The out values are preset and then set by
	/// SendTransaction.
	/// </summary>
	public bool CreateTeam(TeamColor color, string namePrefix, string nameKeyword, string smartcontractAddress, out string txid, out string errorMessage) {
		errorMessage = null;
		txid = null;
		return troopsManager.SendTransaction((byte) color, namePrefix, nameKeyword, smartcontractAddress, out txid, out errorMessage);
	}

	/// <summary>
	/// Submits only when at least one queued item is in the Queued state and the account is not
	/// busy. A null update set does nothing.
	/// </summary>
	public void SendTeamUpdates(string teamName) {
		bool accountBusy;
		var queuedTeamUpdate = troopsManager.GetPlayerUpdates(teamName, out accountBusy);

		if (queuedTeamUpdate != null) {
			var theQueuedItems = queuedTeamUpdate.GetAllItems();

			if (theQueuedItems.Exists(item => item.state == MapItemCollection.ItemState.Queued)) {
				if (accountBusy) {
					LogDebug("SendTeamUpdates: Cant send team update. Account already sending an update.");
					return;
				}
				LogDebug("SendTeamUpdates: Sending team update. {0} {1}", teamName, queuedTeamUpdate.ToJson(null).ToString(Formatting.None));
				troopsManager.SubmitTransaction(teamName, null);
			}
		}
	}

	/// <summary>
	/// Each colour maps to one map corner: Green (0,0), Red (W-1,0), Blue (W-1,H-1), Yellow
	/// (0,H-1). For a width of 502, Red is at (501,0). Other colours give Coordinate.Null. This
	/// needs mapModel from InitializeBehaviours.
	/// </summary>
	public Coordinate GetSpawnCoordinate(TeamColor color) {
		switch (color) {
			case TeamColor.Green:
				return new Coordinate(0, 0);
			case TeamColor.Red:
				return new Coordinate((short) (mapModel.Width() - 1), 0);
			case TeamColor.Blue:
				return new Coordinate((short) (mapModel.Width() - 1), (short) (mapModel.Height() - 1));
			case TeamColor.Yellow:
				return new Coordinate(0, (short) (mapModel.Height() - 1));
			default:
				return Coordinate.Null;
		}
	}

	public Path ComputePath(Coordinate start, Coordinate end) {
		var coordinates = new List<Coordinate>();
		coordinates.Add(start);
		coordinates.Add(end);
		return ComputePath(coordinates);
	}

	/// <summary>
	/// Null input or fewer than two coordinates gives Path.Empty. With two points, one
	/// collision-aware route is found and simplified from the start. With more points, a repeated
	/// second point is skipped once, and the remaining points are joined segment by segment.
	/// </summary>
	public Path ComputePath(List<Coordinate> coordinates) {
		List<Vector2> realWaypoints = null;

		if (coordinates != null && coordinates.Count > 1) {
			var start = new Point(coordinates[0].X, coordinates[0].Y);
			if (coordinates.Count == 2) {
				var nextMove = collisionHelper.FindPath(start,
					new Point(coordinates[1].X, coordinates[1].Y));
				realWaypoints = pathfinder.SimplifyPath(new Vector2(coordinates[0].X, coordinates[0].Y),
					nextMove);
			} else {
				int nextPoint = 0;
				var last = new Vector2(coordinates[nextPoint].X, coordinates[nextPoint].Y);
				nextPoint++;
				var current = new Vector2(coordinates[nextPoint].X, coordinates[nextPoint].Y);

				if (last.X == current.X && last.Y == current.Y && coordinates.Count > 2) {
					nextPoint++;
					current = new Vector2(coordinates[nextPoint].X, coordinates[nextPoint].Y);
				}

				var nextMove2 = collisionHelper.FindPath(start, new Point((int) current.X, (int) current.Y));
				realWaypoints = pathfinder.SimplifyPath(last, nextMove2);
				// The loop starts at the index of current, so its first segment runs from that
				// point to itself before the remaining points are joined.
				for (int i = nextPoint; i < coordinates.Count; i++) {
					last = current;
					start = new Point((int) current.X, (int) current.Y);
					current = new Vector2(coordinates[i].X, coordinates[i].Y);
					var nextMove = collisionHelper.FindPath(start, new Point((int) current.X, (int) current.Y));
					// Skip(1) drops each segment's first point, which repeats the previous
					// segment's last point.
					realWaypoints.AddRange(pathfinder.SimplifyPath(last, nextMove).Skip(1));
				}
			}

			if (realWaypoints != null) {
				var corners = new List<int>();
				// The simplified waypoints are expanded into a step path. Unlike GetHunterPath, an
				// empty corner-index list is passed to Path.
				var path2 = pathfinder.BuildPath(realWaypoints[0], realWaypoints.ToList(), StepPath.PathMode.Normal);
				return new Path(realWaypoints.Select(x => new Coordinate((short) (x.X), (short) (x.Y))).ToList(),
					path2.Points.Select(
							x => new Coordinate((short) (x.coordinate.X), (short) (x.coordinate.Y)))
						.ToList(), corners);
			}
		}

		return Path.Empty;
	}

	public bool HasQueuedMove(string hunterName) {
		return troopsManager.HasPendingUpdateFor(hunterName);
	}

	public bool HasPendingTransactions(string teamName) {
		return troopsManager.IsPlayerTransactionPending(teamName);
	}

	public void ClearQueuedMove(string hunterName) {
		troopsManager.FlushQueuedUpdates(hunterName);
	}

	/// <summary>
	/// Only a PathItem update yields points; any other case returns an empty list, never null.
	/// </summary>
	public List<Coordinate> GetHunterQueuedPath(string hunterName) {
		var pathItem = troopsManager.FindHunterUpdate(hunterName) as MapItemCollection.PathItem;
		if (pathItem != null) {
			return pathItem.endpoints.Select(pt => new Coordinate((short) pt.X, (short) pt.Y)).ToList();
		}
		return new List<Coordinate>();
	}

	public bool ReserveTeam(string teamName, out string error) {
		return troopsManager.ReservePlayerName(teamName, out error);
	}

	/// <summary>
	/// On success returns the claimed player's name and sets operationUUID to its
	/// NameFirstUpdateTxId. Otherwise returns null, with error set by ClaimReservedPlayer.
	/// </summary>
	public string ActivateReservedTeam(string teamName, TeamColor color, string namePrefix, string nameKeyword, out string operationUUID, out string error) {
		error = null;
		operationUUID = null;
		var reservedPlayer = troopsManager.ClaimReservedPlayer((byte) color, teamName, namePrefix, nameKeyword,
			out error);
		if (reservedPlayer != null) {
			operationUUID = reservedPlayer.NameFirstUpdateTxId;
			return reservedPlayer.Name;
		}

		return null;
	}

	/// <summary>
	/// Logs one line per waypoint, and only when the queued path is non-empty.
	/// </summary>
	public void Debug_DumpQueuedPath(string hunterName) {
		var waypoints = GetHunterQueuedPath(hunterName);
		var text = string.Empty;
		foreach (var waypoint in waypoints) {
			text += string.Format("X:{0} y: {1}\n", waypoint.X, waypoint.Y);
		}
		if (text != string.Empty) {
			LogDebug("Queued path is: {0}", text);
		}
	}

	/// <summary>
	/// Random characters fill the name up to 10 characters. For example, prefix "ab" and suffix "Z"
	/// get 7 random characters. When prefix and suffix already reach 10, none are added, and every
	/// attempt produces the same name. The first name not used by a player on the map is returned;
	/// null follows after numberOfAttempts misses, including zero attempts.
	/// </summary>
	public string GenerateTeamName(string prefix, string suffix, string onlyThisChars, int numberOfAttempts) {
		string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		if (!string.IsNullOrEmpty(onlyThisChars)) {
			// The character pool is intersected with onlyThisChars. If they share no character,
			// the pool is empty and characters[...] below throws.
			characters = new string(characters.ToCharArray().Intersect(onlyThisChars.ToCharArray()).ToArray());
		}

		prefix = prefix ?? string.Empty;
		suffix = suffix ?? string.Empty;

		int remaining = 10 - prefix.Length - suffix.Length;

		Random random = new Random();
		for (int i = 0; i < numberOfAttempts; i++) {
			StringBuilder nameBuilder = new StringBuilder(10);

			nameBuilder.Append(prefix);
			for (var nRemaining = 0; nRemaining < remaining; nRemaining++) {
				nameBuilder.Append(characters[random.Next(characters.Length)]);
			}

			nameBuilder.Append(suffix);

			string nameToCheck = nameBuilder.ToString();

			if (!gameStatus.PlayersOnMap.Exists(x => x.Name == nameToCheck)) {
				return nameToCheck;
			}
		}
		return null;
	}

	/// <summary>
	/// A null configuration is logged and yields null. The JSON file is rewritten only when
	/// saveConfigurationInFile is true.
	/// </summary>
	public HunterBehaviour AssignBehaviour(string hunterName, BehaviourConfiguration behaviourConfiguration,
	                                       bool saveConfigurationInFile = false) {
		if (behaviourConfiguration != null) {
			var newInstance = behavioursManager.AssignBehaviour(hunterName, behaviourConfiguration);

			if (saveConfigurationInFile) {
				SaveMyTeamsBehavioursToJson();
			}

			LogDebug("Behaviour assigned: {0} using {1} configuration, to {2}", behaviourConfiguration.BehaviourName, behaviourConfiguration.ConfigurationName, hunterName);
			return newInstance;
		}

		LogDebug("Can't find behaviour configuration");
		return null;
	}

	/// <summary>
	/// When no instance matches, null is passed to the manager and its result is returned.
	/// </summary>
	public bool RemoveAssignedBehaviour(string hunterName, Guid instanceId) {
		var myHunter = FindMyHunter(hunterName);
		if (myHunter != null) {
			return behavioursManager.RemoveAssignedBehaviour(myHunter, myHunter.Behaviours.FirstOrDefault(b => b.InstanceId == instanceId));
		}
		return false;
	}

	/// <summary>
	/// Matches are copied first because removal changes Behaviours. Only removals the manager
	/// reports as successful are counted.
	/// </summary>
	public int RemoveAssignedBehaviours(string hunterName, string behaviourName) {
		var behaviourRemoved = 0;
		var myHunter = FindMyHunter(hunterName);
		if (myHunter != null) {
			var allConfigurations = myHunter.Behaviours.Where(b => b.Name == behaviourName).ToList();
			foreach (var allConfiguration in allConfigurations) {
				if (behavioursManager.RemoveAssignedBehaviour(myHunter, allConfiguration)) {
					behaviourRemoved++;
				}
			}
		}
		return behaviourRemoved;
	}

	public bool RemoveAllAssignedBehaviours(string hunterName) {
		var myHunter = FindMyHunter(hunterName);
		return myHunter != null && behavioursManager.RemoveAllAssignedBehaviours(myHunter);
	}

	/// <summary>
	/// The team name comes from Player.GetPlayerName. A missing team name, team or hunter gives
	/// null.
	/// </summary>
	public MyHunter FindMyHunter(string hunterName) {
		var teamName = Player.GetPlayerName(hunterName);

		if (teamName != null) {
			var team = behavioursManager.MyTeams.FirstOrDefault(t => t.Name == teamName);
			if (team != null) {
				return team.Hunters.FirstOrDefault(h => h.Name == hunterName);
			}
		}

		return null;
	}

	/// <summary>
	/// Only enemy teams are searched, so own hunters are never found. The name is split on dots:
	/// "abc.3" gives team "abc" and index 3. "abc.x" or "a.b.2" fail the index parse and give null.
	/// A null state falls back to the manager's current state.
	/// </summary>
	public Hunter FindHunter(GameState g, string hunterName) {
		if (g == null) {
			g = behavioursManager.CurrentGameState;
		}

		if (g == null) {
			return null;
		}

		if (hunterName == null || hunterName.IndexOf(@".") == -1) {
			return null;
		}

		var s = hunterName.Split('.');
		string attackingTeamName = s[0];
		ushort attackingHunterIndex;
		if (!ushort.TryParse(s[1], out attackingHunterIndex)) {
			return null;
		}

		if (attackingTeamName != null) {
			var team = g.Enemies.FirstOrDefault(t => t.Name == attackingTeamName);
			if (team != null) {
				return team.Hunters.FirstOrDefault(h => h.Index == attackingHunterIndex);
			}
		}

		return null;
	}

	public BehaviourConfiguration GetConfiguration(Guid id) {
		return behavioursManager.BehavioursConfigurations.FirstOrDefault(c => c.Id == id);
	}

	/// <summary>
	/// Waypoints become a list starting with the hunter's current position. For example, [5,6,9,9]
	/// at (2,2) gives (2,2), (5,6), (9,9). The step path is built from fromX and fromY, and the
	/// indexes of its waypoint steps become the third Path argument.
	/// </summary>
	public Path GetHunterPath(string hunterName) {
		var hunter = gameStatus.FindHunter(hunterName);
		if (hunter != null && hunter.Waypoints != null) {
			var realWaypoints = new Vector2[1+hunter.Waypoints.Length/2];
			realWaypoints[0] = new Vector2(hunter.x, hunter.y);
			int next;
			for (next = 0; next < hunter.Waypoints.Length-1; next+=2) {
				realWaypoints[1 + (next/2)] = new Vector2(hunter.Waypoints[next], hunter.Waypoints[next + 1]);
			}

			var realWaypoints2 = pathfinder.BuildPath(new Vector2(hunter.fromX, hunter.fromY), realWaypoints.ToList(), StepPath.PathMode.Normal);
			var wpointIndexes = new List<int>();
			for (int i = 0; i < realWaypoints2.Points.Count; i++) {
				var s = realWaypoints2.Points[i];
				if (s.isWayPoint) {
					wpointIndexes.Add(i);
				}
			}

			return new Path(
				realWaypoints.Select(x => new Coordinate((short)(x.X), (short)(x.Y))).ToList(),
				realWaypoints2.Points.Select(x => new Coordinate((short)(x.coordinate.X), (short)(x.coordinate.Y))).ToList(), wpointIndexes);
		}
		return Path.Empty;
	}

	/// <summary>
	/// Starts from the enemies that GetEnemiesInRange returns for attackRange, and measures real
	/// path lengths with ComputePath. Enemies with a path within threatRange are returned. If none
	/// qualifies, all enemies tied at the shortest path are returned instead. For example, with
	/// threatRange 5, paths 3 and 7 give only 3, while paths 8 and 8 give both. A null state with
	/// no current state returns null. Results are sorted by path length.
	/// </summary>
	public List<EnemyHunter> GetNearestEnemies(GameState state, Coordinate position, short attackRange, short threatRange) {
		var result = new List<EnemyHunter>();
		state = state ?? behavioursManager.CurrentGameState;

		if (state == null) {
			return null;
		}

		var nearEnemies = state.GetEnemiesInRange(position, attackRange);
		var shortestPath = Int32.MaxValue;
		var attackCandidates = new List<EnemyHunter>();
		foreach (var nearEnemy in nearEnemies) {
			// Calculate the distance to avoid all pathfinding. If this
			// distance is less than the threat range, then it's
			// closer than the threat range and both of them must be
			// included in the result.
			var simpleDistance = nearEnemy.NextPosition.Distance(position);
			// The loop ends at the first enemy whose straight distance exceeds both the best path
			// so far and threatRange. Enemies after it are not examined.
			if (simpleDistance > shortestPath && simpleDistance > threatRange) {
				break;
			}

			var path = ComputePath(position, nearEnemy.NextPosition).Length;
			if (path <= shortestPath) {
				if (path < shortestPath) {
					attackCandidates.Clear();
					shortestPath = path;
				}
				attackCandidates.Add(new EnemyHunter(nearEnemy, path));
			}
			if (path <= threatRange) {
				result.Add(new EnemyHunter(nearEnemy, path));
			}
		}

		if (shortestPath > threatRange && attackCandidates.Count > 0) {
			foreach (var hunter in attackCandidates) {
				result.Add(hunter);
			}
		}

		return result.OrderBy(op => op.Distance).ToList();
	}

	/// <summary>
	/// The message is formatted before sanitizing. Formatting or sanitizing errors are logged and
	/// nothing is shown. A type not listed in the switch shows nothing.
	/// </summary>
	public void ShowGUIMessage(GUIMessageType type, string message, params object[] parameters) {
		try {
			var sanitized = htmlSanitizer.Sanitize(string.Format(message, parameters));

			switch (type) {
				case GUIMessageType.Bottom:
					game.MessagePanel.LogInfo("Behaviour", sanitized, @"images/icon_24_attention.png");
					break;
				case GUIMessageType.Success:
					game.MessagePanel.LogSuccess("Behaviour", sanitized, @"images/icon_24_attention.png");
					break;
				case GUIMessageType.Warning:
					game.MessagePanel.LogNotice("Behaviour", sanitized, @"images/icon_24_attention.png");
					break;
				case GUIMessageType.Error:
					game.MessagePanel.LogError("Behaviour", sanitized, @"images/icon_24_attention.png");
					break;
			}
		} catch (Exception e) {
			LogError("Exception calling ShowGUIMessage", e);
		}
	}

	/// <summary>
	/// Configurations are matched on the simple type name of T, without its namespace.
	/// </summary>
	public List<BehaviourConfiguration> GetConfigurations<T>() where T : BaseBehaviour {
		return behavioursManager.BehavioursConfigurations.Where(c => c.BehaviourName == typeof(T).Name).ToList();
	}

	public void ShowDataGrid(DataGridConfiguration configuration) {
		game.MessagePanel.SendDataGrid(configuration);
	}

	/// <summary>
	/// The chat event is published only for hunters the troops manager knows as user hunters; other
	/// names are ignored.
	/// </summary>
	public void SendHunterChatMessage(string hunterName, string message) {
		try {
			var hunter = troopsManager.FindUserHunter(hunterName);
			if (hunter != null) {
				eventPublisher.Publish(new HunterChatMessageEvent(this, hunterName, message));
			}
		} catch (Exception e) {
			LogError("Exception calling SendHunterChatMessage", e);
		}
	}

	public void ShowMapCellAt(Coordinate coordinate) {
		game.WorldScreen.SelectTile(coordinate.X, coordinate.Y, null, true);
	}
	#endregion

	public string GetBehavioursConfigurationsJson() {
		return behavioursManager.GetJSONBehavioursConfigurations();
	}

	public string GetBehavioursConfigurationNamesJson(string[] behaviourNames) {
		return behavioursManager.GetJSONBehavioursConfigurationNames(behaviourNames);
	}

	public string GetBehavioursHunterNamesJson() {
		return behavioursManager.GetJSONBehavioursHunterNames();
	}

	public string GetHunterBehavioursJson(string hunterName) {
		return behavioursManager.GetJSONHunterBehaviours(hunterName);
	}

	public string GetBehaviourActionsJson(string hunterName, BehaviourActionContext context) {
		return behavioursManager.GetJsonBehavioursActions(hunterName, context);
	}
}
