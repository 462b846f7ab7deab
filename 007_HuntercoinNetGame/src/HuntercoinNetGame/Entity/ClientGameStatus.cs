/*
 * Keeps the client's current game snapshot and applies each newly loaded one to the map, trackers,
 * alarms and screen. LoadGameStatus hands the raw JSON to GameStateManager and sets ReadyToUpdate.
 * The next Update then swaps in the pending snapshot, resets and refills the map cells, and
 * re-resolves the selected hunters by full name. It goes on to drive the targeted, own and
 * friendly hunter managers, awards, bots and overlays, and publishes events before clearing its
 * flags. Separately, the pending-name event handlers mark targeted hunters as pending and add or
 * remove their drawn routes, depending on PendingPathVisibilityMode. Initialize must run before
 * Update and before pending-name events arrive, because it creates the map-dependent managers
 * those paths use.
 */
namespace HuntercoinNetGame.Entity
{
    using Awesomium.Core;
    using Microsoft.Xna.Framework;
    using Mithril.Core;
    using Mithril.Core.EventAggregator;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ClientGameStatus : GameComponent, Mithril.Core.EventAggregator.IEventHandler<PendingNameRemovedEvent>, Mithril.Core.EventAggregator.IEventHandler<PendingNameAddedEvent>, Mithril.Core.EventAggregator.IEventHandler
    {
        /// <summary>
        /// One shared aggregator both receives the pending-name subscriptions and carries every
        /// event this class publishes.
        /// </summary>
        private IPublishers _eventAggregator = Mithril.Core.EventAggregator.EventAggregator.Default;
        private MainGame _screenManager;
        /// <summary>
        /// The snapshot being shown, replaced in each Update by TakePendingSnapshot. The list
        /// properties below read straight through it, so they start from an empty GameSnapshot and
        /// change with each applied snapshot.
        /// </summary>
        private GameStateManager.GameSnapshot _currentGameStatus;
        private PathVisibilityMode _PendingPathVisibilityMode;
        /// <summary>
        /// True only until the first Update pass, which hands it to SyncRoundState and
        /// UpdatePlayers. The finally block clears it even if that pass throws.
        /// </summary>
        private bool _isFirstUpdate = true;
        /// <summary>
        /// Set by LoadGameStatus and cleared in Update's finally block. Several loads between two
        /// frames therefore lead to a single apply pass, and a frame with no new load does nothing.
        /// </summary>
        public bool ReadyToUpdate;
        public DateTime LastBlockDate;
        /// <summary>
        /// Local time of the last LoadGameStatus call, not the time of the block itself.
        /// </summary>
        public DateTime LastLoadedBlockDate;
        public int ConnectionsCount;
        public float Balance;
        /// <summary>
        /// Passed to every GameStateManager.LoadSnapshot call.
        /// </summary>
        public TaggedList PendingTransactionsManager;

        /// <summary>
        /// Builds only the parts that need nothing but the MainGame. The managers that need the
        /// map, path overlay or daemon host wait for Initialize, so those properties stay null
        /// until then.
        /// </summary>
        public ClientGameStatus(MainGame screenManager) : base(screenManager)
        {
            // Subscribes before any other field is set, so the handlers are registered as soon as
            // the object exists.
            this.SubscribeToEvents();
            this._screenManager = screenManager;
            this.GameStatus = new GameStateManager(this._screenManager);
            this.PendingTransactionsManager = new TaggedList();
            this._currentGameStatus = new GameStateManager.GameSnapshot();
            this.SelectedCellHunter = null;
            this.SelectedTarget = null;
            this.CrownHolder = null;
            this.Awards = new AwardsManager(this);
            this.GamePlayerManager = new GamePlayerController(this, this._screenManager);
            this.PendingTrackerManager = new PendingNameSyncer();
            // Runs through the setter, which turns path display off and removes Pending-kind paths
            // from the overlay. Initialize later switches the mode to Enhanced.
            this.PendingPathVisibilityMode = PathVisibilityMode.Disabled;
        }

        private void SubscribeToEvents()
        {
            // FromAny accepts these events from every publisher. UnsubscribeToEvents drops both
            // registrations at once by target.
            this._eventAggregator.FromAny().Where<PendingNameAddedEvent>().Notify(this);
            this._eventAggregator.FromAny().Where<PendingNameRemovedEvent>().Notify(this);
        }

        private void UnsubscribeToEvents()
        {
            this._eventAggregator.FromAny().UnregisterTarget(this);
        }

        /// <summary>
        /// Runs for each newly tracked pending name. Every update's hunter is resolved against the
        /// snapshot last applied by Update, so names not present in that snapshot produce nothing.
        /// </summary>
        public void Handle(PendingNameAddedEvent @event)
        {
            bool flag = false;
            // Each update is shown only if its hunter is on the current map and HasAnyData() is true.
            // Path drawing and alarms also need path display on and the hunter to be targeted.
            List<PendingNameUpdate> pendingNameUpdates = @event.GetPendingName().PendingNameUpdates;
            for (int i = 0; i < pendingNameUpdates.Count; i++)
            {
                PendingNameUpdate move = pendingNameUpdates[i];
                Hunter hunter = this.FindHunter(move.GetFullName());
                if (hunter != null)
                {
                    if (move.HasAnyData())
                    {
                        // Published before the targeting check, so listeners hear of every found
                        // hunter with data, whether targeted or not.
                        this._eventAggregator.Publish(new HunterPendingEvent(this, move, hunter));
                        if (this._ShowPendingTargetHuntersPaths)
                        {
                            TargetedHunter targetedHunter = this.TargetedHunterManager.FindByName(move.GetFullName());
                            if (targetedHunter != null)
                            {
                                // Records that a targeted hunter changed, so the message panel's
                                // targeted list is redrawn once after the loop rather than once
                                // per update.
                                flag = true;
                                targetedHunter.HasPending = true;
                                if (move.HasList())
                                {
                                    // The route uses the round number of GameStatus. It starts
                                    // from the next hunter position only when
                                    // _StartPendingPathFromNextHunterPosition is set, which
                                    // happens in Enhanced mode.
                                    this._screenManager.PathOverlay.AddPath(this.PendingTrackerManager.CreateRoute(this.GameStatus.RoundNumber, this._screenManager.WorldScreen.PathBuilder, hunter, move, this._StartPendingPathFromNextHunterPosition));
                                }
                                if (move.HasValue())
                                {
                                    // HasValue marks a pending destruct. This handler only sets
                                    // the flag; the removed-event handler clears it.
                                    targetedHunter.PendingDestruct = true;
                                }
                                this._screenManager.MessagePanel.LogPendingNameUpdate(move);
                                if (move.HasValue())
                                {
                                    // The alarm follows the log entry and plays once per update
                                    // that has a value, so several such updates in one event sound
                                    // it several times.
                                    this._screenManager.AlarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.PendingDestruct);
                                }
                            }
                        }
                    }
                    continue;
                }
                move.HasAnyData();
            }
            if (flag)
            {
                this._screenManager.MessagePanel.UpdateTargetedHunters(false);
            }
        }

        /// <summary>
        /// Clears the pending state that PendingNameAddedEvent set. The drawn route is removed by its
        /// label even when the hunter is no longer targeted.
        /// </summary>
        void Mithril.Core.EventAggregator.IEventHandler<PendingNameRemovedEvent>.Handle(PendingNameRemovedEvent @event)
        {
            bool flag = false;
            // Published once for the whole pending name, before any per-update work and whether or
            // not path display is on.
            this._eventAggregator.Publish(new PendingNameClearedEvent(this, @event.GetPendingName()));
            List<PendingNameUpdate> pendingNameUpdates = @event.GetPendingName().PendingNameUpdates;
            for (int i = 0; i < pendingNameUpdates.Count; i++)
            {
                PendingNameUpdate update = pendingNameUpdates[i];
                if (update.HasAnyData())
                {
                    // Route removal goes by a label built from the full name, and depends on
                    // neither the current snapshot nor the visibility mode.
                    if (update.HasList())
                    {
                        this._screenManager.PathOverlay.RemovePathsNamed(PendingNameSyncer.BuildLabel(update.GetFullName()));
                    }
                    // Unlike in the added handler, the hunter is not looked up in the snapshot, so
                    // targets that have left the map are still cleared.
                    TargetedHunter hunter = this.TargetedHunterManager.FindByName(update.GetFullName());
                    if (hunter != null)
                    {
                        flag = true;
                        hunter.HasPending = false;
                        // HasPending is always cleared, but PendingDestruct is cleared only by an
                        // update that has a value, mirroring where the added handler set it.
                        if (update.HasValue())
                        {
                            hunter.PendingDestruct = false;
                        }
                    }
                }
            }
            // One panel refresh covers all cleared targets.
            if (flag)
            {
                this._screenManager.MessagePanel.UpdateTargetedHunters(false);
            }
        }

        /// <summary>
        /// True only while Update is applying a snapshot; the finally block resets it.
        /// </summary>
        public bool UpdatingGameStatus { get; private set; }

        /// <summary>
        /// These read-through properties return the lists of the snapshot last applied by Update,
        /// not of the one most recently loaded.
        /// </summary>
        public List<Player> OwnPlayers =>
            this._currentGameStatus.AlivePlayers;

        public List<Player> PlayersOnMap =>
            this._currentGameStatus.Players;

        public Crown CrownInfo =>
            this._currentGameStatus.Crown;

        public List<Heart> Hearts =>
            this._currentGameStatus.Hearts;

        public List<Bank> Banks =>
            this._currentGameStatus.Banks;

        public List<Loot> Loots =>
            this._currentGameStatus.Loots;

        public GameStateManager GameStatus { get; private set; }

        /// <summary>
        /// This manager, the next two, and BotManager are created in Initialize and are null before
        /// it runs.
        /// </summary>
        public TargetedHunterTracker TargetedHunterManager { get; private set; }
        
        public HunterCoordinator MyTroopsManager { get; private set; }

        public HunterManager FriendlyTroopsManager { get; private set; }

        /// <summary>
        /// Both selections hold Hunter objects from the applied snapshot. Update replaces each with
        /// the same-named hunter from the new snapshot, or with null if that hunter is gone.
        /// </summary>
        public Hunter SelectedCellHunter { get; set; }

        public Hunter SelectedTarget { get; set; }
        
        /// <summary>
        /// Set by Update from the crown's FullName. It is null when there is no crown, when either
        /// part of the crown's name is empty, or when that hunter is not on the map.
        /// </summary>
        public Hunter CrownHolder { get; private set; }

        public GameBehaviourService BotManager { get; private set; }

        public AwardsManager Awards { get; set; }

        public GamePlayerController GamePlayerManager { get; private set; }
        
        public PendingNameSyncer PendingTrackerManager { get; private set; }

        /// <summary>
        /// Setting the mode redraws or clears pending paths immediately, so TargetedHunterManager
        /// must exist whenever the new value is not Disabled.
        /// </summary>
        public PathVisibilityMode PendingPathVisibilityMode
        {
            get { return this._PendingPathVisibilityMode; }
            set
            {
                this._PendingPathVisibilityMode = value;
                this._ShowPendingTargetHuntersPaths = value != PathVisibilityMode.Disabled;
                switch (value)
                {
                    // Disabled keeps the previous start flag, which has no effect while no paths
                    // are shown.
                    case PathVisibilityMode.Disabled: break;
                    case PathVisibilityMode.Enabled:
                        this._StartPendingPathFromNextHunterPosition = false;
                        break;
                    // Enabled and Enhanced both show paths and differ only in the start flag later
                    // passed to CreateRoute.
                    case PathVisibilityMode.Enhanced:
                        this._StartPendingPathFromNextHunterPosition = true;
                        break;
                }
                // Turning display on draws every tracked pending route for the current targets.
                // Turning it off removes all Pending-kind paths, whichever hunter they belong to.
                if (this._ShowPendingTargetHuntersPaths)
                {
                    this.DrawAllTargetPendingPaths();
                    return;
                }
                this._screenManager.PathOverlay.RemovePathsOfKind(PathVisualizer.PathViewMode.Pending);
            }
        }

        private bool _ShowPendingTargetHuntersPaths { get; set; }

        private bool _StartPendingPathFromNextHunterPosition { get; set; }

        public bool HasValidGameState => 
            (this.GameStatus.MapName != null);

        /// <summary>
        /// Creates the managers that need the map, path overlay, daemon host and alarm player,
        /// ordering them so each dependency exists before it is used.
        /// </summary>
        public override void Initialize()
        {
            // PendingTrackerManager is initialized before TargetedHunterTracker receives it.
            this.PendingTrackerManager.Initialize(this, this._screenManager.DaemonHost);
            this.TargetedHunterManager = new TargetedHunterTracker(this._screenManager.MapController.GetMap(), this._screenManager.PathOverlay, this.PendingTrackerManager);
            this.MyTroopsManager = new HunterCoordinator(this._screenManager.MapController.GetMap(), this._screenManager.PathOverlay, this._screenManager.DaemonHost, this._screenManager.AlarmPlayer);
            this.FriendlyTroopsManager = new HunterManager(this, this._screenManager.MapController.GetMap(), this._screenManager.PathOverlay, this._screenManager.DaemonHost, this._screenManager.AlarmPlayer);
            this.BotManager = new GameBehaviourService(this._screenManager, this);
            this.BotManager.InitializeBehaviours();
            this.PendingTrackerManager.Start(0x1388);
            // Must come last, because the setter draws target pending paths through
            // TargetedHunterManager, which is created above.
            this.PendingPathVisibilityMode = PathVisibilityMode.Enhanced;
        }

        /// <summary>
        /// Resolves a full name of the form player.hunter against the applied snapshot by splitting
        /// at the last dot. Dots may appear in player names but not in hunter names; for example,
        /// team.x.3 gives player team.x and hunter 3. Returns null for null input, no dot, a dot at
        /// the start, or an unknown player or hunter.
        /// </summary>
        public Hunter FindHunter(string fullName)
        {
            if (fullName == null)
            {
                return null;
            }
            // A name that starts with this StringTable.xd value loses its first character and has
            // a second StringTable.xd value appended before the split.
            if (fullName.StartsWith(StringTable.xd(-1916516638)))
            {
                fullName = fullName.Substring(1) + StringTable.xd(-1916521654);
            }
            int length = fullName.LastIndexOf('.');
            if (length > 0)
            {
                string playerName = fullName.Substring(0, length);
                string hunterName = fullName.Substring(length + 1);
                Player player = this.FindPlayer(playerName);
                if (player != null)
                {
                    return player.Hunters.FirstOrDefault<Hunter>(delegate (Hunter c) {
                        return c.Name == hunterName;
                    });
                }
            }
            return null;
        }
        
        /// <summary>
        /// Exact, case-sensitive match against PlayersOnMap of the applied snapshot; the first
        /// player with that name wins.
        /// </summary>
        public Player FindPlayer(string playerName)
        {
            string targetPlayerName = playerName;
            return this.PlayersOnMap.FirstOrDefault<Player>(delegate (Player c) {
                return c.Name == targetPlayerName;
            });
        }

        /// <summary>
        /// Only stores the snapshot, so nothing on screen changes until the next Update sees
        /// ReadyToUpdate. SnapshotLoadedEvent fires before that happens.
        /// </summary>
        public void LoadGameStatus(JObject gameStatusResult)
        {
            this.LastLoadedBlockDate = DateTime.Now;
            this.GameStatus.LoadSnapshot(gameStatusResult, this.PendingTransactionsManager);
            this.ReadyToUpdate = true;
            this._eventAggregator.Publish(new SnapshotLoadedEvent(this));
        }

        /// <summary>
        /// Stores the connection count and balance, then republishes GameStatusEvent so listeners
        /// see them.
        /// </summary>
        public void UpdateGameInfo(int connectionsCount, float balance)
        {
            this.ConnectionsCount = connectionsCount;
            this.Balance = balance;
            this.DisplayGameInfo();
        }

        public void DisplayGameInfo()
        {
            this._eventAggregator.Publish(new GameStatusEvent(this));
        }

        /// <summary>
        /// Applies at most one loaded snapshot per call and does nothing while ReadyToUpdate is
        /// false.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (this.ReadyToUpdate)
            {
                this.UpdatingGameStatus = true;
                try
                {
                    HuntGrid map = this._screenManager.MapController.GetMap();
                    CrownSideWindow sideWindow = this._screenManager.WorldScreen.MinimapWindow;
                    // The swap comes first because every later step reads _currentGameStatus,
                    // including FindHunter.
                    this._currentGameStatus = this.GameStatus.TakePendingSnapshot();
                    // Re-resolving by full name moves the selection onto the new snapshot's Hunter
                    // objects, or drops it when the hunter is gone.
                    this.SelectedCellHunter = (this.SelectedCellHunter != null) ? this.FindHunter(this.SelectedCellHunter.FullName) : null;
                    this.SelectedTarget = (this.SelectedTarget != null) ? this.FindHunter(this.SelectedTarget.FullName) : null;
                    this.CrownHolder = (this._currentGameStatus.Crown != null) ? this.FindHunter(this._currentGameStatus.Crown.FullName) : null;
                    MainGame.Log.Debug(StringTable.xd(-1916505255));
                    // Cells are reset before being refilled because the loops below only add to
                    // counts and coin values.
                    map.ResetCells();
                    if (this._currentGameStatus.Crown != null)
                    {
                        map.GetCell(this._currentGameStatus.Crown.X, this._currentGameStatus.Crown.Y).HasCrown = true;
                    }
                    for (int playerIndex = 0; playerIndex < this._currentGameStatus.Players.Count; playerIndex++)
                    {
                        Player player = this._currentGameStatus.Players[playerIndex];
                        for (int hunterIndex = 0; hunterIndex < player.Hunters.Count; hunterIndex++)
                        {
                            Hunter hunter = player.Hunters[hunterIndex];
                            Cell cellStatus = map.GetCell(hunter.x, hunter.y);
                            // HunterCounts, OwnTeams and FriendlyTeams are indexed by the player's
                            // color byte.
                            cellStatus.HunterCounts[player.color]++;
                            if (player.IsOwnPlayer)
                            {
                                cellStatus.IsOwn = cellStatus.OwnTeams[player.color] = true;
                            }
                            else if (player.IsFriendlyPlayer)
                            {
                                cellStatus.HasFriendly = cellStatus.FriendlyTeams[player.color] = true;
                            }
                            cellStatus.Hunters.Add(hunter);
                            // CoinValue sums positive hunter loot, the player's value for each
                            // general, and ground loot. For example, a general of a player worth
                            // 10, carrying 2, on a cell with 5 of loot gives 2 + 10 + 5 = 17.
                            if (hunter.loot > 0f)
                            {
                                cellStatus.CoinValue += hunter.loot;
                            }
                            // Any non-null waypoint array marks the cell as having a moving
                            // hunter.
                            if (hunter.Waypoints != null)
                            {
                                cellStatus.HasMovingHunters = true;
                            }
                            if (hunter.IsGeneral)
                            {
                                cellStatus.HasGeneral = true;
                                cellStatus.CoinValue += player.value;
                            }
                        }
                    }
                    MainGame.Log.Debug(StringTable.xd(-1916505227));
                    for (int heartIndex = 0; heartIndex < this._currentGameStatus.Hearts.Count; heartIndex++)
                    {
                        Heart heart = this._currentGameStatus.Hearts[heartIndex];
                        map.GetCell(heart.x, heart.y).HasHeart = true;
                    }
                    for (int bankIndex = 0; bankIndex < this._currentGameStatus.Banks.Count; bankIndex++)
                    {
                        Bank targetBank = this._currentGameStatus.Banks[bankIndex];
                        // When two banks share one cell, the later one in the list is kept.
                        map.GetCell(targetBank.x, targetBank.y).Bank = targetBank;
                    }
                    for (int lootIndex = 0; lootIndex < this._currentGameStatus.Loots.Count; lootIndex++)
                    {
                        Loot loot = this._currentGameStatus.Loots[lootIndex];
                        Cell lootCell = map.GetCell(loot.x, loot.y);
                        // LootValue is overwritten while CoinValue accumulates, so loots of 3 and
                        // 4 on one cell leave LootValue at 4 and add 7 to CoinValue.
                        lootCell.LootValue = loot.amount;
                        lootCell.CoinValue += loot.amount;
                    }
                    // Managers run only after the cells are filled. CheckForHostileHunters runs
                    // after SyncRoundState because it walks MyTroopsManager's user players.
                    this.TargetedHunterManager.Refresh(this._currentGameStatus);
                    this.MyTroopsManager.SyncRoundState(this._currentGameStatus, this._isFirstUpdate);
                    this.FriendlyTroopsManager.UpdatePlayers(this._currentGameStatus, this._isFirstUpdate);
                    this.Awards.Refresh();
                    this.CheckForHostileHunters();
                    this.CheckForReachedDestination();
                    this.BotManager.ProcessBlockUpdate(this.GameStatus);
                    this._screenManager.HunterOverlays.SyncOverlays(this);
                    this._eventAggregator.Publish(new SnapshotAppliedEvent(this));
                    // Following the crown overrides SelectedTarget after SnapshotAppliedEvent has
                    // gone out, so that event's listeners see the re-resolved selection, not the
                    // crown holder.
                    if (sideWindow.GetFollowCrown() && (this.CrownHolder != null))
                    {
                        this.SelectedTarget = this.CrownHolder;
                    }
                    MainGame.Log.Debug(StringTable.xd(-1916505321));
                    this._screenManager.PathOverlay.PruneFinishedPaths();
                    MainGame.Log.Debug(StringTable.xd(-1916505289));
                    sideWindow.RefreshPanel();
                    MainGame.Log.Debug(StringTable.xd(-1916505133));
                    this.DisplayGameInfo();
                }
                catch (Exception exception)
                {
                    // A failure is reported and not rethrown; the finally block still runs.
                    this._screenManager.LogExceptionWithReport(exception, true);
                }
                finally
                {
                    // The finally steps run even after an exception, so tiles and sprites are
                    // rebuilt and ReadyToUpdate is cleared. A snapshot that fails is not retried
                    // until another load.
                    this._isFirstUpdate = false;
                    this._screenManager.WorldScreen.RefreshTileStates();
                    this._screenManager.WorldScreen.RebuildHunterSprites();
                    this._screenManager.WorldScreen.RebuildLifeSprites();
                    this._screenManager.WorldScreen.PositionHeartSeeker();
                    this.UpdatingGameStatus = false;
                    this.ReadyToUpdate = false;
                    this._eventAggregator.Publish(new StatusUpdateFinishedEvent(this));
                }
            }
        }

        /// <summary>
        /// Adds the target, then redraws all target pending paths, so any tracked pending route for
        /// it shows at once when display is on.
        /// </summary>
        public void SetAsTarget(Hunter target)
        {
            this.SelectedTarget = target;
            this.TargetedHunterManager.AddTarget(target);
            this.RefreshTargetPendingPaths();
        }

        /// <summary>
        /// Removes the hunter's labelled route first, since RefreshTargetPendingPaths only adds
        /// paths and would not take it away.
        /// </summary>
        public void RemoveTarget(Hunter target)
        {
            this.SelectedTarget = null;
            this._screenManager.PathOverlay.RemovePathsNamed(PendingNameSyncer.BuildLabel(target.FullName));
            this.TargetedHunterManager.RemoveTarget(target);
            this.RefreshTargetPendingPaths();
        }

        /// <summary>
        /// For each of the user's hunters, counts enemies within EnemyApproachRange cells and logs
        /// a notice for each threatened hunter, then reports the total and the closest distance to
        /// the tray. Errors are logged and swallowed, so Update continues.
        /// </summary>
        public void CheckForHostileHunters()
        {
            try
            {
                bool flag = false;
                short enemyApproachingRange = this._screenManager.GameSettings.AlarmsSettings.EnemyApproachRange;
                HuntGrid map = this._screenManager.MapController.GetMap();
                List<Hunter> list = new List<Hunter>();
                // Stays int.MaxValue when no enemy is near, which makes the tray's within-3
                // argument false.
                int minEnemyDistance = int.MaxValue;
                foreach (UserPlayer player in this.MyTroopsManager.GetUserPlayers())
                {
                    byte color = player.Player.color;
                    foreach (UserHunter hunter in player.UserHunters)
                    {
                        int minimum;
                        IEnumerable<Cell> source = from c in map.GetCellsAround(hunter.Hunter.x, hunter.Hunter.y, enemyApproachingRange) where c.Hunters.Count > 0 select c;
                        IEnumerable<CellPair<Cell, Hunter>> enumerable2 = source.SelectMany<Cell, Hunter, CellPair<Cell, Hunter>>(((Func<Cell, IEnumerable<Hunter>>) (cell => cell.Hunters)), new Func<Cell, Hunter, CellPair<Cell, Hunter>>((cell, cellHunter) => new CellPair<Cell, Hunter>(cell, cellHunter)));
                        // An enemy is any hunter not marked IsOwn whose player color differs from
                        // this user player's. The predicate does not check IsFriendlyPlayer.
                        Func<CellPair<Cell, Hunter>, bool> predicate = new Func<CellPair<Cell, Hunter>, bool>((c) => c.cellHunter.IsOwn == false && c.cellHunter.Player.color != color);
                        IEnumerable<Hunter> enumerable = (from c in enumerable2.Where<CellPair<Cell, Hunter>>(predicate) select c.cellHunter).ToList<Hunter>();
                        // Set on every user hunter, including to 0, so counts from the previous
                        // snapshot are overwritten.
                        hunter.EnemiesNear = enumerable.Count<Hunter>();
                        list.AddRange(enumerable);
                        if (hunter.EnemiesNear > 0)
                        {
                            // Distance is the larger of the x and y gaps; for example, an enemy at
                            // (12,11) seen from (10,10) is 2 away.
                            minimum = enumerable.Min<Hunter>(c => Math.Max(Math.Abs(c.x - hunter.Hunter.x), Math.Abs(c.y - hunter.Hunter.y)));
                            minEnemyDistance = Math.Min(minEnemyDistance, minimum);
                            flag = true;
                            this._screenManager.MessagePanel.LogNotice(StringTable.xd(-1916505090), string.Format(StringTable.xd(-1916505186), hunter.Hunter.FullName, hunter.EnemiesNear, minimum), StringTable.xd(-1916532578));
                        }
                    }
                }
                // Deduplicates by Hunter equality (player and hunter name). An enemy near two own
                // hunters is counted once in the tray total, but appears in both hunters'
                // EnemiesNear values.
                list = (from x in list.GroupBy<Hunter, Hunter>(groupedHunter => groupedHunter) select x.First<Hunter>()).ToList<Hunter>();
                // The tray is updated whether or not the alarm setting is on; only the sound
                // depends on that setting.
                if (flag && this._screenManager.GameSettings.AlarmsSettings.EnemyApproaching)
                {
                    this._screenManager.AlarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.EnemyApproaching);
                }
                this._screenManager.UpdateTrayStatus(flag, minEnemyDistance <= 3, StringTable.xd(-1916505587), new object[] { list.Count, minEnemyDistance });
            }
            catch (Exception exception)
            {
                this._screenManager.LogMessageExceptionWithReport(StringTable.xd(-1916505540), exception, true);
            }
        }

        /// <summary>
        /// When the setting is on, logs each user hunter that still has waypoints and is one block
        /// from its destination, then plays the alarm once for all of them. Errors are logged and
        /// swallowed.
        /// </summary>
        public void CheckForReachedDestination()
        {
            try
            {
                if (this._screenManager.GameSettings.AlarmsSettings.DestinationReached)
                {
                    bool flag = false;
                    HuntGrid map = this._screenManager.MapController.GetMap();
                    foreach (UserPlayer player in this.MyTroopsManager.GetUserPlayers())
                    {
                        byte color = player.Player.color;
                        foreach (UserHunter hunter in player.UserHunters)
                        {
                            Hunter gameHunter = hunter.Hunter;
                            if ((gameHunter.Waypoints != null) && (hunter.BlocksToDestination == 1))
                            {
                                flag = true;
                                this._screenManager.MessagePanel.LogSuccess(StringTable.xd(-1916505407), string.Format(StringTable.xd(-1916505372), gameHunter.FullName), StringTable.xd(-1916518472));
                            }
                        }
                    }
                    if (flag)
                    {
                        this._screenManager.AlarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.DestinationReached);
                    }
                }
            }
            catch (Exception exception)
            {
                this._screenManager.LogMessageExceptionWithReport(StringTable.xd(-1916505415), exception, true);
            }
        }

        /// <summary>
        /// Forwards to GameStatus; no redraw happens here.
        /// </summary>
        internal void UpdateFriendlyPlayers(string user, string[] players, bool append)
        {
            this.GameStatus.UpdateFriendlyPlayers(user, players, append);
        }
        /// <summary>
        /// Adds a route for every tracked pending update of a current target, reading the round
        /// number once for all of them.
        /// </summary>
        private void DrawAllTargetPendingPaths()
        {
            int num = this.GameStatus.RoundNumber;
            List<string> huntersFullNames = (from t in this.TargetedHunterManager.GetTargets() select t.Hunter.FullName).ToList<string>();
            // Collects valid-or-not pending moves for targeted hunters from all tracked pending
            // entries; only moves with a valid GetSource() are then drawn.
            IEnumerable<PendingNameUpdate> enumerable = (from c in this.PendingTrackerManager.GetPending().Values.SelectMany<PendingName, PendingNameUpdate, PositionMove<PendingName, PendingNameUpdate>>(new Func<PendingName, IEnumerable<PendingNameUpdate>>((p) => p.PendingNameUpdates), new Func<PendingName, PendingNameUpdate, PositionMove<PendingName, PendingNameUpdate>>((p, move) => new PositionMove<PendingName, PendingNameUpdate>(p, move))).Where<PositionMove<PendingName, PendingNameUpdate>>(new Func<PositionMove<PendingName, PendingNameUpdate>, bool>((c) => (c.Move.HasAnyData() && huntersFullNames.Contains(c.Move.GetFullName())))) select c.Move);
            foreach (PendingNameUpdate move in enumerable)
            {
                TargetedHunter hunter = this.TargetedHunterManager.FindByName(move.GetFullName());
                // Moves whose source is not valid leave the hunter's flags untouched.
                if (move.GetSource().IsValid)
                {
                    if (move.HasList())
                    {
                        this._screenManager.PathOverlay.AddPath(this.PendingTrackerManager.CreateRoute(num, this._screenManager.WorldScreen.PathBuilder, hunter.Hunter, move, this._StartPendingPathFromNextHunterPosition));
                    }
                    // Unlike the added handler, this assigns PendingDestruct from the update, so
                    // it can also reset it to false.
                    hunter.PendingDestruct = move.HasValue();
                    hunter.HasPending = true;
                }
            }
        }

        /// <summary>
        /// Draws only while display is on; with display off, nothing is drawn and existing paths
        /// are left as they are.
        /// </summary>
        public void RefreshTargetPendingPaths()
        {
            if (this._ShowPendingTargetHuntersPaths)
            {
                this.DrawAllTargetPendingPaths();
            }
        }

        /// <summary>
        /// Unsubscribes first so no pending-name event is handled during teardown; BotManager is
        /// disposed after the base component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.UnsubscribeToEvents();
            base.Dispose(disposing);
            this.BotManager.Dispose();
        }

        public enum PathVisibilityMode
        {
            Disabled,
            Enabled,
            Enhanced
        }
    }
}
