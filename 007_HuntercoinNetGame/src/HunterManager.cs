/*
 * Keeps the client's list of friendly players and their hunters in step with each game snapshot,
 * and manages the path overlays drawn for those hunters. UpdatePlayers compares the snapshot with
 * the known players by name: it wraps new players, raises alarms and killed events for players or
 * hunters that vanished, and swaps the survivors' Player and Hunter references for the snapshot's.
 * Overlay paths are looked up and removed by a name built from a fixed prefix plus the hunter's
 * full name, so every path method finds the same entry. After each update the selected hunter is
 * looked up again by full name, so it points at the current wrapper, or becomes null if that
 * hunter is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;

public sealed class HunterManager {
	/// <summary>
	/// Both lists start empty, so the getters return usable lists before the first snapshot
	/// arrives.
	/// </summary>
	public HunterManager(ClientGameStatus gameStatus, HuntGrid grid, PathOverlayComponent pathOverlay, ClientStates clientStates, AlarmSoundPlayer alarmPlayer) {
		this.gameStatus = gameStatus;
		this.grid = grid;
		this.pathOverlay = pathOverlay;
		pathBuilder = new LinePathBuilder(grid);
		pathFinder = new PathFinder(grid);
		this.clientStates = clientStates;
		this.alarmPlayer = alarmPlayer;
		SetUserPlayers(new List<UserPlayer>());
		SetKilledPlayerNames(new List<string>());
	}
	private ClientGameStatus gameStatus;
	private HuntGrid grid;
	private PathOverlayComponent pathOverlay;
	private PathFinder pathFinder;
	private LinePathBuilder pathBuilder;
	private ClientStates clientStates;
	private AlarmSoundPlayer alarmPlayer;
	private UserHunter selectedHunter;
	private List<UserPlayer> userPlayers;
	private List<string> killedPlayerNames;
	private IPublishers publishers = EventAggregator.Default;
	public UserHunter GetSelectedHunter() {
		return selectedHunter;
	}
	private void SetSelectedHunter(UserHunter hunter) {
		// A SelectedHunterChangedEvent is published on every call. The changed flag tells listeners whether the
		// reference actually differs.
		bool changed = !object.ReferenceEquals(selectedHunter, hunter);
		selectedHunter = hunter;
		publishers.Publish<SelectedHunterChangedEvent>(new SelectedHunterChangedEvent(this, selectedHunter, changed));
	}
	public List<UserPlayer> GetUserPlayers() {
		return userPlayers;
	}
	private void SetUserPlayers(List<UserPlayer> players) {
		userPlayers = players;
	}
	public List<string> GetKilledPlayerNames() {
		return killedPlayerNames;
	}
	private void SetKilledPlayerNames(List<string> names) {
		killedPlayerNames = names;
	}
	/// <summary>
	/// GetExistingPath, UpdatePath and UpdatePlayers all look up or remove overlay paths under this
	/// name, so it must stay the same for a given hunter.
	/// </summary>
	private string GetPathName(UserHunter hunter) {
		return StringTable.xd(-1916502747) + hunter.Hunter.FullName;
	}
	public PathVisualizer GetExistingPath(UserHunter hunter) {
		return pathOverlay.FindPathNamed(GetPathName(hunter));
	}
	/// <summary>
	/// BlocksToDestination becomes the path length, or 0 when the hunter has no path. Nothing is
	/// removed first, so RefreshPathColor and UpdatePath only call this when GetExistingPath finds
	/// nothing.
	/// </summary>
	public PathVisualizer CalculatePath(UserHunter hunter) {
		PathVisualizer path = hunter.Hunter.GetPath(grid, pathBuilder, StringTable.xd(-1916502747));
		if (path != null) {
			path.Mode = PathVisualizer.PathViewMode.All;
			path.Tint = hunter.PathColor;
			pathOverlay.AddPath(path);
			hunter.BlocksToDestination = path.Path.PathLength;
		} else {
			hunter.BlocksToDestination = 0;
		}
		return path;
	}
	/// <summary>
	/// If no path is drawn yet, the fallback builds one and adds it to the overlay, which also sets
	/// BlocksToDestination.
	/// </summary>
	public void RefreshPathColor(UserHunter hunter) {
		PathVisualizer path = GetExistingPath(hunter);
		if (path != null) {
			path.Tint = hunter.PathColor;
			return;
		}
		CalculatePath(hunter);
	}
	public void UpdatePath(UserHunter hunter) {
		if (hunter.ShowPath) {
			PathVisualizer path = GetExistingPath(hunter);
			if (path == null) {
				CalculatePath(hunter);
			}
		} else {
			// A hidden path is still computed so that BlocksToDestination stays current, and then
			// any drawn copy is removed.
			PathVisualizer path = hunter.Hunter.GetPath(grid, pathBuilder, StringTable.xd(-1916502747));
			if (path != null) {
				hunter.BlocksToDestination = path.Path.PathLength;
			} else {
				hunter.BlocksToDestination = 0;
			}
			pathOverlay.RemovePathsNamed(GetPathName(hunter));
		}
	}
	/// <summary>
	/// The player part is parsed from the full name. An unparsable name gives null, and otherwise
	/// the first known player with that name is returned.
	/// </summary>
	public UserPlayer FindPlayerByName(string fullName) {
		string playerName = Player.GetPlayerName(fullName);
		if (playerName == null) {
			return null;
		}
		return GetUserPlayers().FirstOrDefault(userPlayer => userPlayer.Player.Name == playerName);
	}
	/// <summary>
	/// Both the player part and the hunter part must match, and any miss returns null.
	/// </summary>
	public UserHunter FindHunterByName(string fullName) {
		UserPlayer userPlayer = FindPlayerByName(fullName);
		if (userPlayer != null) {
			string hunterName = Hunter.GetHunterName(fullName);
			if (hunterName == null) {
				return null;
			}
			return userPlayer.UserHunters.FirstOrDefault(userHunter => userHunter.Hunter.Name == hunterName);
		}
		return null;
	}
	/// <summary>
	/// A null argument keeps the current selection, but a hunter with no known wrapper clears the
	/// selection to null.
	/// </summary>
	public void SelectHunter(Hunter hunter) {
		if (hunter != null) {
			SetSelectedHunter(FindHunterByName(hunter.FullName));
		}
	}
	/// <summary>
	/// The initial flag only silences the new-player alarm. Both name arrays are taken from the old
	/// list before it is replaced.
	/// </summary>
	public void UpdatePlayers(GameStateManager.GameSnapshot snapshot, bool initial) {
		bool hunterKilled = false;
		string[] gamePlayerNames = snapshot.FriendlyPlayers.Select(gamePlayer => gamePlayer.Name).ToArray();
		string[] userPlayerNames = GetUserPlayers().Select(knownPlayer => knownPlayer.Player.Name).ToArray();
		List<Player> newPlayers = snapshot.FriendlyPlayers.Where(gamePlayer => !userPlayerNames.Contains(gamePlayer.Name)).ToList();
		if (newPlayers.Count > 0 && !initial) {
			alarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.NewFriendlyPlayer);
		}
		// The killed-names list only holds players that vanished in this update.
		GetKilledPlayerNames().Clear();
		List<UserPlayer> deadPlayers = GetUserPlayers().Where(knownPlayer => !gamePlayerNames.Contains(knownPlayer.Player.Name)).ToList();
		if (deadPlayers.Count > 0) {
			alarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.PlayerKilled);
			foreach (UserPlayer deadPlayer in deadPlayers) {
				GetKilledPlayerNames().Add(deadPlayer.Player.Name);
				publishers.Publish<FriendlyPlayerKilledEvent>(new FriendlyPlayerKilledEvent(this, StringTable.xd(-1916502563), deadPlayer.Player.Name, deadPlayer.Player.Hunters[0].x, deadPlayer.Player.Hunters[0].y));
			}
		}
		List<UserPlayer> remainingPlayers = GetUserPlayers().Where(knownPlayer => gamePlayerNames.Contains(knownPlayer.Player.Name)).ToList();
		List<UserPlayer> updatedPlayers = new List<UserPlayer>();
		// Every known hunter's path is taken off the overlay, and this method draws none back.
		GetUserPlayers().ForEach(knownPlayer => knownPlayer.UserHunters.ForEach(knownHunter => pathOverlay.RemovePathsNamed(GetPathName(knownHunter))));
		foreach (Player newPlayer in newPlayers) {
			UserPlayer userPlayer = new UserPlayer(newPlayer);
			foreach (Hunter hunter in newPlayer.Hunters) {
				// The second argument is true here, while hunters added to existing players take
				// the player's ShowPath.
				UserHunter userHunter = new UserHunter(hunter, true, Color.LightGreen);
				userPlayer.UserHunters.Add(userHunter);
			}
			updatedPlayers.Add(userPlayer);
		}
		foreach (UserPlayer userPlayer in remainingPlayers) {
			userPlayer.IsNew = false;
			// Find cannot miss here, because remainingPlayers was filtered on the snapshot's
			// names.
			userPlayer.Player = snapshot.FriendlyPlayers.Find(gamePlayer => userPlayer.Player.Name == gamePlayer.Name);
			userPlayer.DeadUserHuntersNames.Clear();
			// The loop runs backwards so that RemoveAt does not shift unvisited items and skip
			// one.
			for (int index = userPlayer.UserHunters.Count - 1; index >= 0; index--) {
				UserHunter userHunter = userPlayer.UserHunters[index];
				if (!userPlayer.Player.Hunters.Exists(gameHunter => gameHunter.Name == userHunter.Hunter.Name)) {
					hunterKilled = true;
					userPlayer.UserHunters.RemoveAt(index);
					userPlayer.DeadUserHuntersNames.Add(userHunter.Hunter.FullName);
					publishers.Publish<FriendlyHunterKilledEvent>(new FriendlyHunterKilledEvent(this, StringTable.xd(-1916502563), userHunter.Hunter.FullName, userHunter.Hunter.x, userHunter.Hunter.y));
				}
			}
			foreach (Hunter hunter in userPlayer.Player.Hunters) {
				UserHunter userHunter = userPlayer.UserHunters.FirstOrDefault(existing => existing.Hunter.Name == hunter.Name);
				if (userHunter != null) {
					userHunter.IsNew = false;
					userHunter.Hunter = hunter;
				} else {
					userHunter = new UserHunter(hunter, userPlayer.ShowPath, Color.LightGreen);
					userPlayer.UserHunters.Add(userHunter);
				}
				// Only hunters of existing players mark cells, so a brand-new player's hunters
				// leave the grid unmarked until the next update.
				Cell cell = grid.GetCell(hunter.x, hunter.y);
				// Marks the hunter's cell in the slot for its player's color. This also sets HasFriendly
				// to true through the chained assignment.
				cell.HasFriendly = cell.FriendlyTeams[userPlayer.Player.color] = true;
			}
			updatedPlayers.Add(userPlayer);
		}
		// The new list holds the new players first, then the survivors in their previous order.
		SetUserPlayers(updatedPlayers);
		if (hunterKilled) {
			alarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.FriendlyHunterKilled);
		}
		// Looking the hunter up again replaces a stale wrapper and publishes the changed event
		// even when the reference is the same.
		if (GetSelectedHunter() != null) {
			SetSelectedHunter(FindHunterByName(GetSelectedHunter().Hunter.FullName));
		}
	}
}
