/*
 * Keeps a hunter away from hunters of other colours. Each tick, OnComputeLogic rebuilds
 * EnemiesInWarningRange and carries each enemy's previous-tick data over by name through
 * SetPreviousData, then lets the base class run the active state. Idle moves to RunningAway on
 * EnemyInWarningRange, RunningAway and Panic switch between each other, and both return to Idle on
 * Safe. The states use GetNearestEnemies, RunAwayFromEnemy and the random message helpers. The
 * panic list is filtered from the warning list, so only enemies already within WarningDistance can
 * count as panic enemies.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Common;
using HuntercoinME.GalteRen.Scary.States;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace HuntercoinME.GalteRen.Scary {
    [BehaviourDefinition("Scary", "Try to keep distances from enemy hunters approaching near him", false, "1")]
    public class Scary : HunterBehaviourStateMachine<Triggers> {
        /// <summary>
        /// The defaults are strings because the attribute's DefaultValue takes a string;
        /// InitializeProperties parses them into shorts.
        /// </summary>
        private const string DEFAULT_WarningDistance = "10";
        private const string DEFAULT_PanicDistance = "3";

        /// <summary>
        /// The attribute limits this to 3..50.
        /// </summary>
        [BehaviourParameter("Warning Distance", "If an enemy is closer than the warning distance (or same distance), then the hunter will enter in Warning Mode", 3, 50, Hint = "insert a distance", DefaultValue = DEFAULT_WarningDistance)]
        public short WarningDistance { get; set; }

        /// <summary>
        /// A verbatim multi-line string. InitializeProperties splits it on Environment.NewLine with
        /// RemoveEmptyEntries, so the blank first and last lines are dropped.
        /// </summary>
        const string DEFAULT_WarningMessages =
@"
$enemy$, are you looking for trouble?
Come in peace!
Can't you go to another spot, $enemy$?
Let's share coins peacefully, thanks!
$me$ and $enemy$... can't be love!
";
        /// <summary>
        /// May be empty; in that case GetRandomWarningMessage returns null.
        /// </summary>
        [BehaviourParameter("Warning Messages", "If a hunter enters in Warning Mode, randomly send one of the specified message (if any) on chat (every line is a different message). Use $enemy$ as a placeholder to write the enemy name in your message and $me$ to write your hunter name", Hint = "insert warning messages", DefaultValue = DEFAULT_WarningMessages, Extra = "$multiline", Required = false)]
        public StringCollection WarningMessages { get; set; }

        [BehaviourParameter("Retreat Mode", "Chose what to do when an enemy enters the warning area", DefaultValue = "KeepSafeDistance")]
        public RetreatModeAction RetreatMode { get; set; }

        /// <summary>
        /// RetreatModeAction available modes.
        /// </summary>
        public enum RetreatModeAction { KeepSafeDistance }

        /// <summary>
        /// The attribute limits this to 3..10. It is compared with the smaller of an enemy's
        /// current and next path distance in EnemiesInPanicRange.
        /// </summary>
        [BehaviourParameter("Panic Distance", "If an enemy is closer than the warning distance (or same distance), then the hunter will enter in Panic Mode", 3, 10, Hint = "insert a distance", DefaultValue = DEFAULT_PanicDistance)]
        public short PanicDistance { get; set; }

        const string DEFAULT_PanicMessages =
@"
Why Me? :-(
You'll get yours!
Kharma is real!!
I'll be back!
Don't! I wear glasses!
$enemy$ i hate you!!!
";
        [BehaviourParameter("Panic Messages", "If a hunter enters in Panic Mode,, randomly send one of the specified message (if any) on chat (every line is a different message). Use $enemy$ as a placeholder to write the enemy name in your message and $me$ to write your hunter name", Hint = "insert panic messages", DefaultValue = DEFAULT_PanicMessages, Extra = "$multiline", Required = false)]
        public StringCollection PanicMessages { get; set; }

        /// <summary>
        /// Replaced by a new list on every tick in GetEnemiesInWarningRange.
        /// </summary>
        internal List<EnemyInRange> EnemiesInWarningRange { get; private set; }

        internal List<EnemyInRange> EnemiesInPanicRange {
            get {
                // A new list is built on every read. An enemy qualifies if either distance is
                // within range. For example, with PanicDistance 3, current distance 5 and next
                // distance 3 is included.
                return EnemiesInWarningRange.Where(e => Math.Min(e.NextDistance, e.CurrentDistance) <= PanicDistance).ToList();
            }
        }

        protected override void InitializeProperties() {
            // Starting with an empty list lets the first OnComputeLogic run without any previous
            // data.
            EnemiesInWarningRange = new List<EnemyInRange>();
            WarningDistance = short.Parse(DEFAULT_WarningDistance);
            WarningMessages = new StringCollection();
            WarningMessages.AddRange(DEFAULT_WarningMessages.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            PanicDistance = short.Parse(DEFAULT_PanicDistance);
            PanicMessages = new StringCollection();
            PanicMessages.AddRange(DEFAULT_PanicMessages.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        public override string GetInstanceDetails() {
            return String.Format("{0} - Warning:{1} / Panic:{2}", this.ConfigurationReferenceName, this.WarningDistance, this.PanicDistance);
        }

        protected override void OnComputeLogic() {
            // The reference is kept because the next call replaces the property with a fresh list.
            var oldEnemies = this.EnemiesInWarningRange;

            this.GetEnemiesInWarningRange();

            // Matches by full hunter name. Enemies that left range are dropped, and newly arrived
            // enemies get no previous data.
            foreach (var previousEnemyData in oldEnemies) {
                var currentEnemy = this.EnemiesInWarningRange.FirstOrDefault(e => e.HunterName == previousEnemyData.HunterName);
                if (currentEnemy != null)
                    currentEnemy.SetPreviousData(previousEnemyData);
            }

            base.OnComputeLogic();
        }

        /// <summary>
        /// Idle has no direct route to Panic, so an approaching enemy always passes through
        /// RunningAway first.
        /// </summary>
        protected override void ConfigureStates(BehaviourStateMachineConfigurator<Triggers> configuration) {
            configuration
                .State<Idle>()
                    .IsInitialState()
                    .On(Triggers.EnemyInWarningRange)
                    .GoesTo<RunningAway>()
                ;

            configuration
                .State<RunningAway>()
                    .On(Triggers.Safe)
                    .GoesTo<Idle>()
                    .On(Triggers.EnemyInPanicRange)
                    .GoesTo<Panic>()
                ;

            configuration
                .State<Panic>()
                    .On(Triggers.Safe)
                    .GoesTo<Idle>()
                    .On(Triggers.EnemyInWarningRange)
                    .GoesTo<RunningAway>()
                ;

        }

        /// <summary>
        /// Only logs, and only while the hunter can move and the moving hunter is in the warning
        /// list.
        /// </summary>
        protected override void OnNewPendingMoveArrived(PendingNameUpdate pendingNameUpdate) {
            if (CanMove && this.EnemiesInWarningRange.Exists(e => e.HunterName == pendingNameUpdate.HunterName)) {
                this.GameBehaviourService.LogDebug("Enemy {0} in Warning Range has a pending move", pendingNameUpdate.HunterName);
            }
        }
        /// <summary>
        /// Keeps hunters of another colour whose straight distance, then path length, is at most
        /// WarningDistance. Both use next positions, so obstacles can push a close hunter out
        /// of range. CurrentDistance uses current positions.
        /// </summary>
        private void GetEnemiesInWarningRange() {
            // Get the enemies in WarningDistance range
            this.EnemiesInWarningRange =
                this.CurrentGameState.GetEnemiesInRange(this.AutomatedHunter.NextPosition, this.WarningDistance)
                .Where(e => e.Team.Color != this.AutomatedHunter.Color && e.NextPosition.Distance(this.AutomatedHunter.NextPosition) <= this.WarningDistance)
                .Select(probableEnemy => new { probableEnemy, nextBlockRealDistance = this.GameBehaviourService.ComputePath(probableEnemy.NextPosition, this.AutomatedHunter.NextPosition).Length })
                .Where(b => b.nextBlockRealDistance <= this.WarningDistance)
                .Select(b => new EnemyInRange() {
                    HunterName = b.probableEnemy.GetFullName(),
                    CurrentDistance = (short)this.GameBehaviourService.ComputePath(b.probableEnemy.CurrentPosition, this.AutomatedHunter.CurrentPosition).Length,
                    NextDistance = (short)b.nextBlockRealDistance
                }).ToList();

        }

        /// <summary>
        /// All enemies tied at the smallest NextDistance are returned. For NextDistance values 4, 2
        /// and 2, both enemies at 2 come back. An empty warning list gives a new empty list, so
        /// callers can use FirstOrDefault safely.
        /// </summary>
        internal List<EnemyInRange> GetNearestEnemies() {
            if (this.EnemiesInWarningRange.Count == 0) {
                return new List<EnemyInRange>();
            }

            var nearestDistance = this.EnemiesInWarningRange.Min(e => e.NextDistance);
            return this.EnemiesInWarningRange.Where(e => e.NextDistance == nearestDistance).ToList();
        }

        /// <summary>
        /// Builds a retreat path by stepping along the enemy's path for up to safeDistance steps.
        /// At each predicted enemy position the hunter moves one step away, starting from its next
        /// position. The loop stops early when MoveAway returns the same coordinate, or when the
        /// new spot is farther than safeDistance from that enemy step. The path is then sent in a
        /// single MoveTo and the team is updated.
        /// </summary>
        internal void RunAwayFromEnemy(string enemyHunter, int safeDistance) {
            var enemy = this.GameBehaviourService.FindHunter(this.CurrentGameState, enemyHunter);
            var path = this.GameBehaviourService.GetHunterPath(enemyHunter);

            var enemyPosition = enemy.NextPosition;
            var hunterPosition = this.AutomatedHunter.NextPosition;

            // initial position (enemy block), not included in final path
            var enemyHunterStep = path.GetStepCoordinateOrDestination(0, enemyPosition);

            CoordinateList retreatPath =  new CoordinateList() { hunterPosition };

            for (int enemyPositionStep = 1; enemyPositionStep <= safeDistance; enemyPositionStep++) {

                // The enemy's coordinate at this step of its path; enemyPosition is passed as the
                // second argument.
                Coordinate enemyPositionValue = path.GetStepCoordinateOrDestination(enemyPositionStep, enemyPosition);

                var enemyPositionDirectionToReach = enemyHunterStep.GetDirection(enemyPositionValue);

                var newHunterPosition = hunterPosition.MoveAway(enemyPositionValue, this.CurrentGameState);

                // Stops once the hunter is blocked, or already beyond safeDistance from where the
                // enemy will be.
                if (newHunterPosition == hunterPosition || newHunterPosition.Distance(enemyPositionValue) > safeDistance) {
                    break;
                }
                hunterPosition = newHunterPosition;

                // Drops the middle point when the penultimate point and the new point lie in a
                // straight horizontal, vertical or diagonal line. For example, from (0,0) via
                // (1,0) to (2,0) the difference is (2,0), so (1,0) is removed and only turning
                // points remain.
                if (retreatPath.Count > 1) {

                    var penultimo = retreatPath[retreatPath.Count - 2];

                    var moveFromPenultimo = newHunterPosition - penultimo;

                    var xFrom = Math.Abs(moveFromPenultimo.X);
                    var yFrom = Math.Abs(moveFromPenultimo.Y);

                    if (xFrom == 0 || yFrom == 0 || xFrom - yFrom == 0) {
                        retreatPath.RemoveAt(retreatPath.Count - 1);
                    }
                }
                retreatPath.Add(newHunterPosition);
            }

            // The whole simplified path goes in one call, with the third argument false.
            this.GameBehaviourService.MoveTo(this.AutomatedHunter.Name, retreatPath, false);

            this.GameBehaviourService.LogDebug("Moving Away from {0}", enemy.GetFullName());
            this.GameBehaviourService.SendTeamUpdates(this.AutomatedHunter.Team.Name);
        }

        internal string GetRandomWarningMessage() {
            return this.GetRandomMessage(this.WarningMessages);
        }

        internal string GetRandomPanicMessage() {
            return this.GetRandomMessage(this.PanicMessages);
        }

        /// <summary>
        /// Picks a random line and replaces $me$ with the hunter's name. $enemy$ is replaced by the
        /// first of the nearest enemies, and stays as literal text when there is none. Returns null
        /// for an empty collection.
        /// </summary>
        private string GetRandomMessage(StringCollection messageCollection) {
            if (messageCollection.Count > 0) {
                // A new Random is created on each call.
                Random rand = new Random();
                var idx = rand.Next(0, messageCollection.Count);
                var message = messageCollection[idx].Replace("$me$", this.AutomatedHunter.Name);
                var firstEnemy = this.GetNearestEnemies().FirstOrDefault();
                if (firstEnemy != null) {
                    message = message.Replace("$enemy$", firstEnemy.HunterName);
                }
                return message;
            }
            return null;

        }
    }

}
