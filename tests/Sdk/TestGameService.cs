using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using Path = HuntercoinME.Behaviour.SDK.Model.Path;

namespace Tests.Sdk
{
    /// <summary>
    /// Test-only game side: records what behaviours ask of the game, walks straight paths and
    /// hands assignments to the behaviours manager, as the game's service does.
    /// </summary>
    internal sealed class TestGameService : IGameBehaviourService, IExplicitLogger
    {
        /// <summary>
        /// Set after construction, because the manager itself takes this service.
        /// </summary>
        public BehavioursManager Manager;
        public readonly List<string> Errors = new List<string>();
        /// <summary>
        /// Hunter name, a copy of the coordinates, and the insert flag, one entry per MoveTo call.
        /// </summary>
        public readonly List<Tuple<string, List<Coordinate>, bool>> Moves = new List<Tuple<string, List<Coordinate>, bool>>();
        public readonly List<string> TeamUpdates = new List<string>();
        public readonly List<string> Chats = new List<string>();

        /// <summary>
        /// A manager with the 006 plug-in scanned from a folder of its own and the configurations
        /// of configJson loaded.
        /// </summary>
        public static TestGameService WithManager(string configJson)
        {
            // A fresh folder per call, so each scan sees only the copied plug-in and each test its
            // own configuration file.
            var folder = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid())).FullName;
            var plugin = typeof(HuntercoinME.GalteRen.Collector.Collector).Assembly.Location;
            File.Copy(plugin, System.IO.Path.Combine(folder, System.IO.Path.GetFileName(plugin)));
            var configFile = System.IO.Path.Combine(folder, "behaviours.json");
            File.WriteAllText(configFile, configJson);

            var service = new TestGameService();
            service.Manager = new BehavioursManager(service);
            // Behaviours are scanned before the configurations are loaded.
            service.Manager.ScanBehavioursFolder(folder);
            service.Manager.LoadConfigurationFromFile(configFile);
            return service;
        }

        public static GameState State(int height, params Team[] enemies)
        {
            // Rows are indexed by y, then x; 30 by 30 covers coordinates 0 to 29.
            var cells = Enumerable.Range(0, 30).Select(y => Enumerable.Range(0, 30).Select(x => new MapCell(true, x, y)).ToArray()).ToArray();
            // Every list starts empty rather than null, so callers can enumerate them without
            // checks.
            return new GameState { Height = height, MapCells = cells, Enemies = enemies.ToList(), Banks = new List<Bank>(), Loots = new List<Loot>(), Hearts = new List<Heart>(), MyDeadTeams = new List<string>(), MyDeadHunters = new List<string>() };
        }

        public static Hunter Hunter(Team team, ushort index, short x, short y, float loot = 0, params Coordinate[] waypoints)
        {
            var position = new Coordinate(x, y);
            // With waypoints, NextPosition is one step toward the first; without any, the hunter
            // stays put and CurrentWaypoints stays null.
            return new Hunter { Team = team, Index = index, CurrentPosition = position, StartingPosition = position, Loot = loot,
                NextPosition = waypoints.Length > 0 ? position.Move(position.GetDirection(waypoints[0])) : position,
                CurrentWaypoints = waypoints.Length > 0 ? new CoordinateList(waypoints) : null };
        }

        /// <summary>
        /// One own team "alpha" holding hunter "alpha.0" as given.
        /// </summary>
        public static MyTeam MyTeam(bool isNew, short x, short y, float loot = 0, params Coordinate[] waypoints)
        {
            var team = new Team { Name = "alpha", Color = TeamColor.Yellow };
            var myTeam = new MyTeam(team, false, isNew, new List<string>());
            myTeam.Hunters.Add(new MyHunter(Hunter(team, 0, x, y, loot, waypoints), isNew, "alpha.0", myTeam, false, null, 0));
            return myTeam;
        }

        public void LogDebug(string format, params object[] parameters) { }
        /// <summary>
        /// Only the formatted message is kept; the exception is dropped.
        /// </summary>
        public void LogError(string message, Exception exception, params object[] messageParams) { Errors.Add(string.Format(message, messageParams)); }
        void IExplicitLogger.LogDebugExplicit(int blockHeight, string team, string hunter, string behaviour, string message, params object[] args) { }
        void IExplicitLogger.LogErrorExplicit(int blockHeight, string team, string hunter, string logSubject, Exception exceptionAsInnerDetails, string message, params object[] args) { LogError(message, exceptionAsInnerDetails, args); }

        public bool HasPendingTransactions(string teamName) { return false; }
        public bool HasQueuedMove(string hunterName) { return false; }
        public void ClearQueuedMove(string hunterName) { }
        public bool Destroy(string hunterName) { return true; }
        public void SendTeamUpdates(string teamName) { TeamUpdates.Add(teamName); }

        /// <summary>
        /// Both single-point overloads funnel into the list overload, so each move is recorded
        /// once.
        /// </summary>
        public bool MoveTo(string hunterName, Coordinate coordinate) { return MoveTo(hunterName, coordinate, false); }
        public bool MoveTo(string hunterName, Coordinate coordinate, bool insert) { return MoveTo(hunterName, new List<Coordinate> { coordinate }, insert); }
        public bool MoveTo(string hunterName, List<Coordinate> coordinates, bool insert = false)
        {
            Moves.Add(Tuple.Create(hunterName, coordinates.ToList(), insert));
            return true;
        }

        public MyHunter FindMyHunter(string hunterName)
        {
            return Manager.MyTeams.SelectMany(t => t.Hunters).FirstOrDefault(h => h.Name == hunterName);
        }

        public Hunter FindHunter(GameState gameState, string hunterName)
        {
            // A null state falls back to the manager's current one; only enemy hunters are
            // searched.
            return (gameState ?? Manager.CurrentGameState).Enemies.SelectMany(t => t.Hunters).FirstOrDefault(h => h.GetFullName() == hunterName);
        }

        public HunterBehaviour AssignBehaviour(string hunterName, BehaviourConfiguration behaviourConfiguration, bool saveConfigurationInFile = false)
        {
            // The save flag is ignored, so nothing is written to a file.
            return Manager.AssignBehaviour(hunterName, behaviourConfiguration);
        }

        public BehaviourConfiguration GetConfiguration(Guid id) { return Manager.BehavioursConfigurations.FirstOrDefault(c => c.Id == id); }
        public bool RemoveAllAssignedBehaviours(string hunterName) { return Manager.RemoveAllAssignedBehaviours(FindMyHunter(hunterName)); }
        public int RemoveAssignedBehaviours(string hunterName, string behaviourName)
        {
            var hunter = FindMyHunter(hunterName);
            // ToList snapshots the matches before removal, and Count includes only removals that
            // succeeded.
            return hunter.Behaviours.Where(b => b.Name == behaviourName).ToList().Count(b => Manager.RemoveAssignedBehaviour(hunter, b));
        }
        public bool RemoveAssignedBehaviour(string hunterName, Guid instanceId)
        {
            var hunter = FindMyHunter(hunterName);
            // First throws when no assigned behaviour has this id.
            return Manager.RemoveAssignedBehaviour(hunter, hunter.Behaviours.First(b => b.InstanceId == instanceId));
        }

        public Path ComputePath(Coordinate start, Coordinate end) { return ComputePath(new List<Coordinate> { start, end }); }

        /// <summary>
        /// Straight steps from waypoint to waypoint on an open map.
        /// </summary>
        public Path ComputePath(List<Coordinate> coordinates)
        {
            // A path needs at least a start and one waypoint.
            if (coordinates == null || coordinates.Count < 2)
                return Path.Empty;

            var steps = new List<Coordinate> { coordinates[0] };
            foreach (var waypoint in coordinates.Skip(1))
            {
                // One cell per step, diagonal while both axes differ: (0,0) to (3,-5) takes 5
                // steps.
                while (steps.Last() != waypoint)
                    steps.Add(steps.Last().Move(steps.Last().GetDirection(waypoint)));
            }
            // The third list is always empty here.
            return new Path(coordinates, steps, new List<int>());
        }

        public Path GetHunterPath(string hunterName)
        {
            // Own hunters are looked up first, then enemy hunters in the current state. The cast
            // gives both sides of ?? the same type.
            var hunter = (Hunter)FindMyHunter(hunterName) ?? FindHunter(null, hunterName);
            // The path starts at the hunter's current position.
            return hunter == null || hunter.CurrentWaypoints == null ? Path.Empty : ComputePath(new[] { hunter.CurrentPosition }.Concat(hunter.CurrentWaypoints).ToList());
        }

        public List<Coordinate> GetHunterQueuedPath(string hunterName) { return new List<Coordinate>(); }

        public void ShowGUIMessage(GUIMessageType type, string message, params object[] parameters) { }
        public void ShowDataGrid(DataGridConfiguration configuration) { }
        public void ShowMapCellAt(Coordinate coordinate) { }
        public void SendHunterChatMessage(string hunterName, string message) { Chats.Add(message); }
    }
}
