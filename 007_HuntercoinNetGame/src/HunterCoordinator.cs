/*
 * Tracks the user's players and hunters for a grid game, along with their queued movement routes,
 * the selected hunter and the path overlays drawn for them. TryMoveHunter plans routes into each
 * player's QueuedUpdates as Queued items. SubmitTransaction sends them through the game client and
 * marks them Pending. SyncRoundState reconciles everything with each new round snapshot: it drops
 * vanished players and hunters, clears Pending items once no transaction is pending, and replans
 * Queued routes from hunters' current positions. Reserved player names are kept in a JSON file,
 * loaded at construction and saved whenever the list changes. Overlays are found by string keys,
 * so adding and removing must use the same key helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using Mithril.Core.EventAggregator;

public sealed class HunterCoordinator
{
    private HuntGrid _world;
    private PathOverlayComponent _pathOverlay;
    private PathFinder _gridPathFinder;
    /// <summary>
    /// Holds the LinePathBuilder, which simplifies grid paths into line points, builds step paths
    /// and advances positions along them. Cell-by-cell searches go through _gridPathFinder instead.
    /// </summary>
    private LinePathBuilder _pathFinder;
    private ClientStates _clientOfGame;
    private AlarmSoundPlayer _alarmPlayer;
    /// <summary>
    /// Set only by SyncRoundState. ClaimReservedPlayer reads its Players when no name is given, so
    /// that call depends on a round having been synced first.
    /// </summary>
    private GameStateManager.GameSnapshot _gameContext;
    private UserHunter _selectedHunter;
    private List<ReservedPlayer> _reservedPlayers;
    private List<UserPlayer> _userPlayers;
    /// <summary>
    /// Rebuilt on every SyncRoundState, so it only names players that disappeared in the latest
    /// round.
    /// </summary>
    private List<string> _killedPlayerNames;
    private IPublishers Publisher = EventAggregator.Default;

    public HunterCoordinator(HuntGrid world, PathOverlayComponent pathOverlay, ClientStates clientOfGame, AlarmSoundPlayer alarmPlayer)
    {
        _world = world;
        _pathOverlay = pathOverlay;
        _pathFinder = new LinePathBuilder(world);
        _gridPathFinder = new PathFinder(world);
        _clientOfGame = clientOfGame;
        _alarmPlayer = alarmPlayer;
        // Player and killed-name lists start empty and are filled by SyncRoundState.
        // LoadReservedPlayers falls back to an empty list when the file is missing, holds null or
        // cannot be read.
        SetUserPlayers(new List<UserPlayer>());
        SetKilledPlayerNames(new List<string>());
        LoadReservedPlayers();
    }

    public List<ReservedPlayer> GetReservedPlayers()
    {
        return _reservedPlayers;
    }

    private void SetReservedPlayers(List<ReservedPlayer> value)
    {
        _reservedPlayers = value;
    }

    public UserHunter GetSelectedHunter()
    {
        return _selectedHunter;
    }

    private void SetSelectedHunter(UserHunter value)
    {
        // isChanged is computed before the field is overwritten. The event is published even when
        // the same hunter is set again, and the flag lets listeners tell the two cases apart.
        bool isChanged = _selectedHunter != value;
        _selectedHunter = value;
        Publisher.Publish<HunterSelectedEvent>(new HunterSelectedEvent(this, _selectedHunter, isChanged));
    }

    public List<UserPlayer> GetUserPlayers()
    {
        return _userPlayers;
    }

    private void SetUserPlayers(List<UserPlayer> value)
    {
        _userPlayers = value;
    }

    public List<string> GetKilledPlayerNames()
    {
        return _killedPlayerNames;
    }

    private void SetKilledPlayerNames(List<string> value)
    {
        _killedPlayerNames = value;
    }

    private string GetPathKeyForStartedPath(UserHunter hunter)
    {
        // Key for a hunter's own route overlay: the path prefix followed by the hunter's full
        // name.
        return Strings.PathProperty + hunter.Hunter.FullName;
    }

    private string GetPathKeyForQueuedUpdate(MapItemCollection.MapItem update)
    {
        // The key embeds the item's state, so the same queued item gets a different key once its
        // state changes from Queued to Pending.
        return string.Format(Strings.PathQueuedProperty, Strings.PathProperty, update.state.ToString(), update.GetFullName());
    }

    public PathVisualizer GetPathOverlay(UserHunter hunter)
    {
        return _pathOverlay.FindPathNamed(GetPathKeyForStartedPath(hunter));
    }

    public PathVisualizer CreatePathOverlay(UserHunter hunter)
    {
        // GetPath returns null when the hunter has no route. BlocksToDestination then becomes 0;
        // otherwise it is the path length, the same value UpdatePathForHunter computes.
        PathVisualizer path = hunter.Hunter.GetPath(_world, _pathFinder, Strings.PathProperty);
        if (path != null)
        {
            path.Mode = PathVisualizer.PathViewMode.HunterRoute;
            path.Tint = hunter.PathColor;
            _pathOverlay.AddPath(path);
            hunter.BlocksToDestination = path.Path.PathLength;
        }
        else
            hunter.BlocksToDestination = 0;
        return path;
    }

    public void RefreshPathColor(UserHunter hunter)
    {
        // If no overlay exists yet, one is created, even when the hunter's ShowPath is off.
        PathVisualizer path = GetPathOverlay(hunter);

        if (path != null)
            path.Tint = hunter.PathColor;
        else
            CreatePathOverlay(hunter);
    }

    /// <summary>
    /// When shown, an existing overlay is kept rather than rebuilt. SyncRoundState therefore
    /// removes all route overlays first, so that this call recreates them from the new hunter data.
    /// When hidden, the remaining distance is still refreshed before the overlay is removed.
    /// </summary>
    public void UpdatePathForHunter(UserHunter hunter)
    {
        if (hunter.ShowPath)
        {
            PathVisualizer path = GetPathOverlay(hunter);
            if (path == null)
                CreatePathOverlay(hunter);
        }
        else
        {
            PathVisualizer path = hunter.Hunter.GetPath(_world, _pathFinder, Strings.PathProperty);
            if (path != null)
                hunter.BlocksToDestination = path.Path.PathLength;
            else
                hunter.BlocksToDestination = 0;

            _pathOverlay.RemovePathsNamed(GetPathKeyForStartedPath(hunter));
        }
    }

    public UserPlayer FindUserPlayer(string name)
    {
        // The argument is a full hunter name. Its player part is parsed out, and a parse failure
        // (null) means no match.
        string playerName = Player.GetPlayerName(name);

        if (playerName == null)
            return null;

        // Match is by exact player name; the first match wins.
        return GetUserPlayers().FirstOrDefault(p => p.Player.Name == playerName);
    }

    public UserHunter FindUserHunter(string name)
    {
        var player = FindUserPlayer(name);

        if (player != null)
        {
            // The hunter part of the same full name is then matched within that player's hunters
            // only.
            string hunterName = Hunter.GetHunterName(name);

            if (hunterName == null)
                return null;

            return player.UserHunters.FirstOrDefault(h => h.Hunter.Name == hunterName);
        }

        return null;
    }

    public void SelectHunter(Hunter hunter)
    {
        // A null hunter is ignored. A hunter that is not tracked makes FindUserHunter return null,
        // which clears the selection and still publishes the event.
        if (hunter != null)
            SetSelectedHunter(FindUserHunter(hunter.FullName));
    }

    public bool CanHunterMove(Hunter hunter)
    {
        if (hunter == null)
            return false;

        // A hunter's moves are locked while its player has a transaction in flight, until a round
        // snapshot clears the flag.
        return !hunter.Player.HasPendingTransaction;
    }

    public bool QueueHunterUpdate(string name)
    {
        var player = FindUserPlayer(name);

        if (player != null)
        {
            var hunter = FindUserHunter(name);

            if (hunter != null)
            {
                // Adds a marker item under the hunter's short name in Queued state, so
                // SubmitTransaction will treat the player as having queued work.
                player.QueuedUpdates.AddMarker(hunter.Hunter.Name, MapItemCollection.ItemState.Queued);

                UpdateUserHunter(hunter);

                return true;
            }
        }

        return false;
    }

    public void FlushQueuedUpdates(string name)
    {
        var player = FindUserPlayer(name);

        if (player != null)
        {
            var hunter = FindUserHunter(name);

            // Removes every item stored under the hunter's short name, whatever its state,
            // together with each item's overlay. The change event is raised only if something was
            // removed.
            List<MapItemCollection.MapItem> views = player.QueuedUpdates.RemoveItemsByName(hunter.Hunter.Name);

            if (views != null && (views.Count > 0))
            {
                foreach (var viewse in views)
                {
                    _pathOverlay.RemovePathsNamed(GetPathKeyForQueuedUpdate(viewse));
                }

                UpdateUserHunter(hunter);
            }
        }
    }

    /// <summary>
    /// Nothing is sent: it only drops the player's Queued entries and their overlays. The name is
    /// matched as a bare player name.
    /// </summary>
    public void DiscardQueuedUpdates(string name)
    {
        var player = GetUserPlayers().FirstOrDefault(by => by.Player.Name == name);

        if (player != null)
        {
            var states = player.QueuedUpdates.GetAllItems();
            // The selection is materialized with ToList before the loop, so items can be removed
            // from the collection while iterating over the snapshot.
            var viewsForRemoving = states.Where((v) => v.state == MapItemCollection.ItemState.Queued).ToList();

            if (viewsForRemoving.Count > 0)
            {
                for (int i = 0; i < viewsForRemoving.Count; i++)
                {
                    var view = viewsForRemoving[i];
                    _pathOverlay.RemovePathsNamed(GetPathKeyForQueuedUpdate(view));
                    player.QueuedUpdates.RemoveItem(view);
                }
            }
        }
    }

    public bool HasPendingUpdateFor(string name)
    {
        var player = FindUserPlayer(name);

        if (player != null)
        {
            FindUserHunter(name);

            var states = player.QueuedUpdates.GetAllItems();

            // The stored item's full name is compared with the whole argument, so only an exact
            // full hunter name matches.
            return states.Any((v) => v.GetFullName() == name);
        }

        return false;
    }

    public bool IsPlayerTransactionPending(string playerName)
    {
        // Takes a bare player name; an untracked player counts as having nothing pending.
        var player = GetUserPlayers().FirstOrDefault(t => t.Player.Name == playerName);

        return player != null && player.Player.HasPendingTransaction;
    }

    public MapItemCollection.MapItem FindHunterUpdate(string name)
    {
        var player = FindUserPlayer(name);
        if (player != null)
        {
            FindUserHunter(name);

            var states = player.QueuedUpdates.GetAllItems();

            return states.FirstOrDefault((v) => v.GetFullName() == name);
        }

        return null;
    }

    public MapItemCollection GetPlayerUpdates(string name, out bool hasPendingTransaction)
    {
        // Bare player name. For an unknown player it returns null, with the out flag set to false.
        var player = GetUserPlayers().FirstOrDefault(t => t.Player.Name == name);

        if (player != null)
        {
            hasPendingTransaction = player.Player.HasPendingTransaction;
            return player.QueuedUpdates;
        }

        hasPendingTransaction = false;
        return null;
    }

    /// <summary>
    /// Returns false only for a null hunter or a player with a pending transaction. Otherwise it
    /// returns true even when nothing is queued, because the destination was the start cell, not
    /// walkable, or unreachable.
    /// </summary>
    public bool TryMoveHunter(Hunter hunter, Point destination, bool continueToQueued)
    {
        if (hunter == null || !CanHunterMove(hunter))
            return false;

        var player = FindUserPlayer(hunter.FullName);
        var queue = player.QueuedUpdates;
        // The hunter's existing route item, matched by short name.
        var queuedStart = queue.GetPaths().FirstOrDefault(s => s.Name == hunter.Name);

        // When the move does not continue an existing queued route, it replaces that route and
        // its overlay.
        if (!continueToQueued && queuedStart != null)
        {
            _pathOverlay.RemovePathsNamed(GetPathKeyForQueuedUpdate(queuedStart));
            queue.RemovePathsByName(hunter.Name);
        }

        Point lastPosition;

        if (continueToQueued && queuedStart != null)
        {
            // Continuing a route starts the new leg from the last point of the existing route.
            var last = queuedStart.points.Last();
            lastPosition = new Point((int) last.X, (int) last.Y);
        }
        else
        {
            // Otherwise the leg starts at the hunter's cell. A hunter that is mid-move is first
            // advanced from its from-position toward the first waypoint pair, Waypoints[0] and [1]
            // as x and y, so the leg begins where it will stand. The float result is truncated to
            // whole cells.
            lastPosition = new Point(hunter.x, hunter.y);
            if (hunter.Waypoints != null)
            {
                Vector2 postPos = new Vector2(hunter.fromX, hunter.fromY);
                Vector2 oldPos = new Vector2(hunter.x, hunter.y);
                Vector2 wayPoint = new Vector2(hunter.Waypoints[0], hunter.Waypoints[1]);
                _pathFinder.AdvanceAlongPath(ref postPos, ref oldPos, new List<Vector2> { wayPoint });
                lastPosition.X = (int) oldPos.X;
                lastPosition.Y = (int) oldPos.Y;
            }
        }


        // Coordinates are narrowed to short for the cell lookup. A destination equal to the start,
        // or on an unwalkable cell, queues nothing.
        if (lastPosition != destination && _world.GetCell((short) destination.X, (short) destination.Y).IsWalkable)
        {
            var pathForLast = _gridPathFinder.FindPath(lastPosition, destination);
            if (pathForLast.Count > 0)
            {
                // The cell-by-cell grid path is reduced to line points that begin at the start
                // position.
                var listForShow = _pathFinder.SimplifyPath(
                    new Vector2(lastPosition.X, lastPosition.Y),
                    pathForLast);

                if (continueToQueued && queuedStart != null)
                {
                    // Skip(1) drops the leading point, the start position the route already ends
                    // on, so it is not duplicated. The step count is then recomputed over the
                    // whole extended route.
                    queuedStart.Extend(listForShow.Skip(1).ToList());
                    queuedStart.SetStep(QueuedFormLength(queuedStart));
                }
                else
                {
                    var update = queue.AddPath(
                        hunter.Name,
                        new Vector2(lastPosition.X, lastPosition.Y),
                        listForShow,
                        MapItemCollection.ItemState.Queued);

                    // A new Queued item begins at lastPosition. QueuedFormLength also draws its
                    // overlay and returns the length used as the step.
                    update.SetStep(QueuedFormLength(update));
                }

                var userHunter = player.UserHunters.FirstOrDefault(dir => dir.Hunter.FullName == hunter.FullName);

                UpdateUserHunter(userHunter);
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a road-mode step path from the item's lastMovement through its points, adds a
    /// light-gray overlay keyed by the item's key, and returns the path length. The overlay mode is
    /// QueuedRoute for Queued items and PlannedRoute for anything else.
    /// </summary>
    private int QueuedFormLength(MapItemCollection.PathItem view)
    {
        try
        {
            var path = _pathFinder.BuildPath(
                view.lastMovement,
                view.points.ToList(),
                StepPath.PathMode.Road);

            _pathOverlay.AddPath(new PathVisualizer(
                GetPathKeyForQueuedUpdate(view),
                path,
                Color.LightGray,
                2f,
                true,
                view.state == MapItemCollection.ItemState.Queued
                    ? PathVisualizer.PathViewMode.QueuedRoute
                    : PathVisualizer.PathViewMode.PlannedRoute));

            return path.PathLength;
        }
        catch (Exception ex)
        {
            if (MainGame.Log != null)
                MainGame.Log.Error("could not form path for queue", ex);

            return 0;
        }
    }


    public void SyncRoundState(GameStateManager.GameSnapshot context, bool lostConnection)
    {
        // Reserved players are written to disk at the start of every round sync, whether or not
        // they changed.
        SaveReservedPlayers();
        _gameContext = context;
        bool needLost = false;

        // The names of the players present in the new round. A tracked player missing from it is
        // treated as dead.
        string[] roundPlayerNames = context.AlivePlayers.Select(v => v.Name).ToArray();
        string[] trackedPlayerNames = GetUserPlayers().Select(v => v.Player.Name).ToArray();

        // Players in the snapshot that are not yet tracked. After a lost connection no new-player
        // alarm or PlayerEvent is raised. The killed alarm below is raised regardless.
        var newPlayersConnect = context.AlivePlayers.Where(v => !trackedPlayerNames.Contains(v.Name)).ToList();
        if (newPlayersConnect.Count > 0 && !lostConnection)
            _alarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.NewPlayer);

        GetKilledPlayerNames().Clear();
        var oldPlayersThatDie = GetUserPlayers().Where(v => !roundPlayerNames.Contains(v.Player.Name)).ToList();
        if (oldPlayersThatDie.Count > 0)
        {
            // A single alarm is played however many players died. One PlayerKilledEvent is
            // then published per dead player.
            _alarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.PlayerKilled);

            foreach (var player in oldPlayersThatDie)
            {
                GetKilledPlayerNames().Add(player.Player.Name);

                // The player's queued and pending routes go with it.
                foreach (var view in player.QueuedUpdates.GetAllItems())
                    _pathOverlay.RemovePathsNamed(GetPathKeyForQueuedUpdate(view));

                Publisher.Publish<PlayerKilledEvent>(new PlayerKilledEvent(this, player));
            }
        }
        
        // Tracked players still present in the round; these are updated in place.
        var oldPlayersThatWasHere = GetUserPlayers()
            .Where(v => roundPlayerNames.Contains(v.Player.Name))
            .ToList();

        var newPlayers = new List<UserPlayer>();

        // Every tracked hunter's route overlay is removed here, including those of players that
        // died. Only hunters kept below get theirs recreated through UpdatePathForHunter.
        GetUserPlayers().ForEach(v => v.UserHunters.ForEach(this.RemovePathForUserHunter));

        foreach (var newPlayer in newPlayersConnect)
        {
            var alive = new UserPlayer(newPlayer);

            foreach (var hunter in newPlayer.Hunters)
            {
                // Hunters of new players start with their route shown and a light-green path
                // color.
                var userHunter = new UserHunter(
                    hunter,
                    true,
                    Color.LightGreen);
                alive.UserHunters.Add(userHunter);

                this.UpdatePathForHunter(userHunter);
            }

            newPlayers.Add(alive);

            if (!lostConnection)
                Publisher.Publish<PlayerEvent>(new PlayerEvent(this, alive));
        }

        foreach (var oldPlayer in oldPlayersThatWasHere)
        {
            oldPlayer.IsNew = false;

            // The player object is replaced by the fresh snapshot copy. Find cannot return null
            // here, because the name was taken from roundPlayerNames.
            oldPlayer.Player = context.AlivePlayers.Find((by) => oldPlayer.Player.Name == by.Name);


            // When the snapshot reports no pending transaction, the player's Pending items are
            // treated as done and removed together with their overlays. Queued items are kept.
            if (!oldPlayer.Player.HasPendingTransaction)
            {
                var states = oldPlayer.QueuedUpdates.GetAllItems();
                var viewsForRemoving = states.Where(v => v.state == MapItemCollection.ItemState.Pending).ToList();
                foreach (var viewForRemoving in viewsForRemoving)
                {
                    oldPlayer.QueuedUpdates.RemoveItem(viewForRemoving);

                    _pathOverlay.RemovePathsNamed(GetPathKeyForQueuedUpdate(viewForRemoving));
                }
            }

            oldPlayer.DeadUserHuntersNames.Clear();
            // Iterating backwards keeps the indices of unvisited entries valid while RemoveAt
            // shrinks the list.
            for (int i = oldPlayer.UserHunters.Count - 1; i >= 0; i--)
            {
                UserHunter userHunter = oldPlayer.UserHunters[i];
                if (!oldPlayer.Player.Hunters.Exists((v) => v.Name == userHunter.Hunter.Name))
                {
                    needLost = true;

                    // The full name finds the player, so the dead hunter's queued paths go too.
                    FlushQueuedUpdates(userHunter.Hunter.FullName);

                    oldPlayer.UserHunters.RemoveAt(i);
                    // DeadUserHuntersNames is cleared each round, so it only lists hunters lost in
                    // this one.
                    oldPlayer.DeadUserHuntersNames.Add(userHunter.Hunter.FullName);

                    Publisher.Publish<HunterKilledEvent>(new HunterKilledEvent(this, userHunter));
                }
            }
            
            // Replanning runs after dead hunters are removed but before the remaining UserHunters
            // receive the snapshot's hunter objects. The positions and waypoints it reads
            // therefore come from the previous round's hunter data.
            ReplanQueuedPaths(oldPlayer);

            foreach (var hunter in oldPlayer.Player.Hunters)
            {
                var oldHunter = oldPlayer.UserHunters.FirstOrDefault((a) => a.Hunter.Name == hunter.Name);

                if (oldHunter != null)
                {
                    oldHunter.IsNew = false;
                    oldHunter.Hunter = hunter;
                }
                else
                {
                    // A hunter that is new to an existing player inherits the player's ShowPath
                    // setting.
                    oldHunter = new UserHunter(
                        hunter,
                        oldPlayer.ShowPath,
                        Color.LightGreen);

                    oldPlayer.UserHunters.Add(oldHunter);
                }

                var cell = _world.GetCell(hunter.x, hunter.y);

                // Marks the hunter's cell as owned, and sets the flag for the player's color in
                // the cell's team table.
                cell.IsOwn = cell.OwnTeams[oldPlayer.Player.color] = true;

                this.UpdatePathForHunter(oldHunter);
            }

            newPlayers.Add(oldPlayer);
        }

        // The tracked list is replaced: new players first, then survivors. Players that vanished
        // are dropped.
        SetUserPlayers(newPlayers);

        // One hunter-killed alarm per sync, however many hunters died.
        if (needLost)
            _alarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.HunterKilled);


        // Reselecting by full name points the selection at the refreshed UserHunter. It becomes
        // null if that hunter died, and the event is published either way.
        if (GetSelectedHunter() != null)
            SetSelectedHunter(FindUserHunter(GetSelectedHunter().Hunter.FullName));
    }

    private void ReplanQueuedPaths(UserPlayer player)
    {
        // Only Queued path items are replanned; Pending items and markers are left untouched.
        var list = player.QueuedUpdates
            .GetPaths().Where(v => v.state == MapItemCollection.ItemState.Queued).ToList();

        foreach (var view in list)
        {
            var hunter = player.UserHunters.FirstOrDefault((v) => v.Hunter.Name == view.Name).Hunter;

            // A hunter with no waypoints is not moving, so its route and step stay as they were.
            if (hunter.Waypoints != null)
            {
                Vector2 postPos = new Vector2(hunter.fromX, hunter.fromY);
                Vector2 oldPos = new Vector2(hunter.x, hunter.y);
                Vector2 wayPoint = new Vector2(hunter.Waypoints[0], hunter.Waypoints[1]);
                _pathFinder.AdvanceAlongPath(ref postPos, ref oldPos, new List<Vector2> {wayPoint});

                // The route now starts where the advancing hunter will be, truncated to a whole
                // cell for the grid search.
                view.lastMovement = oldPos;
                var lastPosition = new Point((int) oldPos.X, (int) oldPos.Y);

                if (!view.isExtended)
                {
                    var listForShow = _gridPathFinder.FindPath(
                        lastPosition,
                        new Point((int)view.points.Last().X, (int)view.points.Last().Y));
                    view.points = _pathFinder.SimplifyPath(
                        new Vector2(view.lastMovement.X, view.lastMovement.Y),
                        listForShow);
                }
                else
                {
                    // Extended routes are rebuilt leg by leg from endpoints, starting at index 1.
                    // Example: with endpoints [A, B, C] and the hunter arriving at B, the target
                    // moves to C, the index reaches 3 and only B to C is searched. Otherwise the
                    // start to B is searched, then the loop appends B to C.
                    int pointerIterator = 1;
                    var wayPointer = view.endpoints[pointerIterator++];
                    if (oldPos.X == wayPointer.X &&
                        oldPos.Y == wayPointer.Y &&
                        view.endpoints.Count > 2)
                    {
                        wayPointer = view.endpoints[pointerIterator++];
                    }

                    var listForShow = _gridPathFinder.FindPath(
                        lastPosition,
                        new Point((int)wayPointer.X, (int)wayPointer.Y));

                    view.points = _pathFinder.SimplifyPath(
                        new Vector2(view.lastMovement.X, view.lastMovement.Y),
                        listForShow);

                    for (int i = pointerIterator; i < view.endpoints.Count; i++)
                    {
                        var prev = wayPointer;
                        lastPosition = new Point((int)wayPointer.X, (int)wayPointer.Y);
                        
                        wayPointer = view.endpoints[i];

                        listForShow = _gridPathFinder.FindPath(
                            lastPosition,
                            new Point((int)wayPointer.X, (int)wayPointer.Y));
                        // Each later leg is simplified from its own start, and its first point is
                        // skipped so that the joint is not repeated.
                        view.points.AddRange(_pathFinder.SimplifyPath(
                            prev,
                            listForShow).Skip(1));
                    }
                }

                view.SetStep(QueuedFormLength(view));
            }


        }
    }

    /// <summary>
    /// Takes a bare player name and returns a JSON ErrorResult. A null error means success;
    /// otherwise it carries a message string.
    /// </summary>
    public string SubmitTransaction(string playerName, string updateContent)
    {
        UserPlayer player = GetUserPlayers().FirstOrDefault((t) => t.Player.Name == playerName);
        if (player != null)
        {
            var updates = player.QueuedUpdates;

            var queuedExists = updates.GetAllItems().Exists((v) => v.state == MapItemCollection.ItemState.Queued);

            if (queuedExists)
            {
                string errorResult;
                // The whole QueuedUpdates collection is handed to the client. Only a successful
                // send sets the pending flag and converts the Queued items.
                if (_clientOfGame.SendUpdate(updates, updateContent, out errorResult))
                {
                    player.Player.HasPendingTransaction = true;

                    var toPending = updates.GetAllItems().Where(v => v.state == MapItemCollection.ItemState.Queued).ToList();
                    toPending.ForEach(
                        v =>
                        {
                            // The overlay is looked up before the state change, because the key
                            // embeds the state.
                            var path = _pathOverlay.FindPathNamed(GetPathKeyForQueuedUpdate(v));

                            v.state = MapItemCollection.ItemState.Pending;

                            if (path != null)
                            {
                                path.Mode = PathVisualizer.PathViewMode.PendingRoute;
                                path.Tint = Color.Red;
                                path.Label = GetPathKeyForQueuedUpdate(v);
                            }
                        });

                    return JsonConvert.SerializeObject(new ErrorResult<string>(null));
                }

                return JsonConvert.SerializeObject(new ErrorResult<string>(errorResult));
            }

            // With nothing queued, non-empty content is still sent as an empty update. The
            // client's error string, null on success, is returned either way.
            if (!string.IsNullOrEmpty(updateContent))
            {
                string errorResult;
                if (_clientOfGame.SendEmptyUpdate(player.Player, updateContent, out errorResult))
                {
                    player.Player.HasPendingTransaction = true;
                }

                return JsonConvert.SerializeObject(new ErrorResult<string>(errorResult));
            }

            // No queued moves and no content: nothing is sent, and this fixed message is returned.
            return JsonConvert.SerializeObject(new ErrorResult<string>(Strings.HavePendingTransactionSuccess));
        }

        return JsonConvert.SerializeObject(new ErrorResult<string>(Strings.WriteEnterName));
    }

    public bool SendTransaction(byte color, string name, string address, string value, out string txid, out string errorResult)
    {
        txid = null;
        // The address is optional and validated only when given. A missing value is sent as an
        // empty string. txid stays null when validation fails.
        value = value ?? string.Empty;

        if (address != null && !_clientOfGame.ValidateAddress(address, out errorResult))
        {
            return false;
        }

        return _clientOfGame.RegisterPlayer(name, address, value, (PlayerColor)color, null, out txid, out errorResult);
    }

    public bool ReservePlayerName(string name, out string errorResult)
    {
        string rand, nameNewTxId;
        // A name already reserved locally is rejected before the client is called.
        if (GetReservedPlayers().Exists(v => v.Name == name))
        {
            errorResult = Strings.WriteAlreadyContains;
            return false;
        }

        nameNewTxId = _clientOfGame.ReserveName(name, out rand, out errorResult);

        // Success is judged only by a null errorResult. The new reservation is written to disk at
        // once.
        if (errorResult == null)
        {
            GetReservedPlayers().Add(
                new ReservedPlayer(name, rand, nameNewTxId));

            SaveReservedPlayers();

            return true;
        }

        return false;
    }

    public ReservedPlayer ClaimReservedPlayer(byte color, string name, string address, string value, out string errorResult)
    {
        errorResult = null;

        if (address != null && ! _clientOfGame.ValidateAddress(address, out errorResult))
        {
            return null;
        }

        ReservedPlayer reservedPlayer = null;

        // With no name given, the first ready reservation is picked whose name is not used by a
        // tracked player or by any player in the last round snapshot.
        if (string.IsNullOrEmpty(name))
        {
            var notFree = GetUserPlayers().Select(c => c.Player.Name).ToList();
            notFree.AddRange(_gameContext.Players.Select(c => c.Name));
            reservedPlayer = GetReservedPlayers().FirstOrDefault((c) => c.IsReady && !notFree.Contains(c.Name));
        }
        else
            reservedPlayer = GetReservedPlayers().FirstOrDefault((v) => v.Name == name);

        if (reservedPlayer != null)
        {
            string outId;
            _clientOfGame.RegisterReservedPlayer(reservedPlayer.Rand, reservedPlayer.Name, address,
                reservedPlayer.NameNewTxId, value, (PlayerColor)color, out outId, out errorResult);

            // On success the reservation receives the returned transaction id, is removed from the
            // list, and the shortened list is saved. The caller gets the removed object.
            if (errorResult == null)
            {
                reservedPlayer.NameFirstUpdateTxId = outId;


                GetReservedPlayers().Remove(reservedPlayer);
                SaveReservedPlayers();
                return reservedPlayer;
            }

            return null;
        }

        // Reached when no reservation matched or none was ready.
        errorResult = Strings.WriteNotReadyForConsequenceReserve;
        return null;
    }

    public void SaveReservedPlayers()
    {
        try
        {
            string filePath = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Players), Strings.FilePathReserve);

            // FileMode.Create overwrites any earlier file. Write errors are only logged, and the
            // in-memory list is left as it is.
            using (FileStream fs = File.Open(filePath, FileMode.Create))
            using (StreamWriter sw = new StreamWriter(fs))
            using (JsonWriter jw = new JsonTextWriter(sw))
            {
                jw.Formatting = Formatting.Indented;
                var serializer = new JsonSerializer();
                serializer.Serialize(jw, GetReservedPlayers());

                MainGame.Log.Debug(Strings.WriteSerialized);
            }
        }
        catch (Exception ex)
        {
            MainGame.Log.Error(Strings.WriteSerializingError, ex);
        }
    }

    public void LoadReservedPlayers()
    {
        try
        {
            string filePath = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Players), Strings.FilePathReserve);

            // A missing file yields an empty list instead of an error.
            if (!File.Exists(filePath))
            {
                SetReservedPlayers(new List<ReservedPlayer>());
                MainGame.Log.Debug(Strings.WriteNotDetectedFile);
                return;
            }

            using (FileStream fs = File.Open(filePath, FileMode.Open))
            using (StreamReader sr = new StreamReader(fs))
            using (JsonReader jw = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();
                SetReservedPlayers(serializer.Deserialize<List<ReservedPlayer>>(jw));
                // A file that deserializes to null, such as the JSON literal null, is also turned
                // into an empty list.
                if (GetReservedPlayers() == null)
                    SetReservedPlayers(new List<ReservedPlayer>());
                MainGame.Log.Debug(Strings.WriteDeserialized);
            }
        }
        catch (Exception ex)
        {
            MainGame.Log.Error(Strings.WriteDeserializingError, ex);
            // Any read or parse failure discards the file's contents for this session and starts
            // with an empty list.
            SetReservedPlayers(new List<ReservedPlayer>());
        }
    }

    private void UpdateUserHunter(UserHunter hunter)
    {
        // Only raises the change event; overlays are left for listeners and other methods to
        // handle.
        Publisher.Publish<HunterQueueChangedEvent>(new HunterQueueChangedEvent(this, hunter));   
    }

    private void RemovePathForUserHunter(UserHunter hunter)
    {
        // Removes only the hunter's own route overlay; queued and pending route overlays are left
        // untouched.
        _pathOverlay.RemovePathsNamed(GetPathKeyForStartedPath(hunter));
    }
}
