/*
 * Defines the Commander behaviour, which does no per-tick work and instead publishes a set of
 * context-menu actions chosen by its boolean parameters. Each action is a BehaviourAction bound to
 * the Commander as owner and to a context: the current hunter, an enemy hunter or the whole game.
 * Its Execute resolves the request's ContextId to a hunter where needed, queries game state
 * through GameBehaviourService and reports back through GUI messages or data grids. The bank and
 * enemy lists are shown as grids tagged with a constant, and a picked row comes back to
 * Commander.OnExternalDataAction under that tag. CollectAction hands the hunter over to the
 * Collector behaviour.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Collector;
using HuntercoinME.GalteRen.Scary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander
{
    /// <summary>
    /// Re-sends the hunter's current waypoints as a move so the player can then add further
    /// waypoints by hand; returns true only when the hunter exists and has waypoints.
    /// </summary>
    public class ExpandPathAction : BehaviourAction
    {
        public const string NAME = "Expand Path";

        public ExpandPathAction(BaseBehaviour owner) :
            base(owner, NAME, BehaviourActionContext.CurrentHunter)
        {
        }

        public override bool Execute(BehaviourActionRequest request)
        {
            var hunter = GameBehaviourService.FindMyHunter(request.ContextId);
            // Each failure shows an error message and falls through to the final return false.
            if (hunter != null)
            {
                if (hunter.CurrentWaypoints != null)
                {
                    GameBehaviourService.MoveTo(hunter.Name, hunter.CurrentWaypoints, false);
                    GameBehaviourService.ShowGUIMessage(GUIMessageType.Information,
                        "Current <b class='{1}'>{0}</b>'s path is set, you can now expand it (hold CTRL + right click on a map cell to set next waypoint(s)",
                        hunter.Name, hunter.Color);

                    return true;
                }
                else
                {
                    GameBehaviourService.ShowGUIMessage(GUIMessageType.Error, "No path to expand");
                }
            }
            else
            {
                GameBehaviourService.ShowGUIMessage(GUIMessageType.Error, "Hunter not found");
            }
            return false;
        }

        /// <summary>
        /// Sums the loot on each distinct cell of the path, so a cell crossed twice counts once; a
        /// null or empty path yields 0.
        /// </summary>
        protected float ComputePathLoot(Path path)
        {
            float estimatedLoot = 0;
            if (path != null && path != Path.Empty)
            {
                var coords = path.Coordinates.Distinct();

                foreach (var coord in coords)
                    estimatedLoot += Owner.CurrentGameState.GetLootAt(coord);
            }

            return estimatedLoot;
        }
    }

    public class ShowEnemyListAction : BehaviourAction
    {
        public const string NAME = "Show Enemy List";
        public const string EXTERNALDATA_ENEMY_LIST = "EnemyList";

        public ShowEnemyListAction(BaseBehaviour owner) :
            base(owner, NAME, BehaviourActionContext.CurrentGame)
        {
        }

        public override bool Execute(BehaviourActionRequest request)
        {
            // The grid hands back the Coordinate field of a chosen row, and its tag lets
            // Commander.OnExternalDataAction recognise where the choice came from.
            var dg = new DataGridConfiguration(Owner, EXTERNALDATA_ENEMY_LIST)
                .SetTitle("Enemy hunters")
                .SetDescription("List of Enemy Hunters!")
                .SetReturnedField("Coordinate")
                .AddColumnDefinition("Name", "Name", null, true, true)
                .AddColumnDefinition("Life", "Life", 30, true, false)
                .AddColumnDefinition("Loot", "Loot", 30, true, false)
                .AddColumnDefinition("Recycle", "Recycle", 30, true, true);

            // Flattens the hunters of every enemy team into one list sorted by full name.
            foreach (var enemy in CurrentGameState.Enemies.SelectMany(e => e.Hunters).OrderBy(b => b.GetFullName()))
            {
                // A hunter with a destination is judged by that destination, otherwise by where it
                // stands, so Bank tells whether the cell it is heading to has a bank.
                var bank = (enemy.GetDestination() == Coordinate.Null ? enemy.CurrentPosition : enemy.GetDestination()).HasBank(CurrentGameState);
                // The Life column is filled from the team's CoinValue, and Coordinate is the
                // current position as text even when Bank was judged at the destination. The
                // second object gives the row's display values, e.g. a team colour X yields
                // "XHunter" for Recycle, and Bank is shown as YES or NO.
                dg.AddDataRow(new { Name = enemy.GetFullName(), Life = enemy.Team.CoinValue, Loot = enemy.Loot, Bank = bank, Coordinate = enemy.CurrentPosition.ToString() },
                    new { Recycle = string.Format("{0}Hunter", enemy.Team.Color), Bank = bank ? "YES" : "NO" });
            }

            GameBehaviourService.ShowDataGrid(dg);

            return true;
        }
    }

    public class ShowBankListAction : BehaviourAction
    {
        public const string NAME = "Show Bank List";
        public const string EXTERNALDATA_BANK_LIST = "BankList";

        public ShowBankListAction(BaseBehaviour owner) :
            base(owner, NAME, BehaviourActionContext.CurrentGame)
        {
        }

        public override bool Execute(BehaviourActionRequest request)
        {
            // Tagged with EXTERNALDATA_BANK_LIST so a picked row is routed to the map by
            // Commander.OnExternalDataAction.
            var dg = new DataGridConfiguration(Owner, EXTERNALDATA_BANK_LIST)
                .SetTitle("Banks")
                .SetDescription("List of available Banks")
                .SetReturnedField("Coordinate")
                .AddColumnDefinition("Life", "Remaining Life", null, true, false)
                .AddColumnDefinition("Coordinate", "Coordinate", 30, false, false);

            // Ascending order puts the banks with the least remaining life first.
            foreach (var bank in CurrentGameState.Banks.OrderBy(b => b.Life))
            {
                dg.AddDataRow(new { Life = bank.Life, Coordinate = bank.Coordinate.ToString() }, null);
            }

            GameBehaviourService.ShowDataGrid(dg);

            return true;
        }
    }

    public class EstimateLootAction : BehaviourAction
    {
        public const string NAME = "Estimate Loot";

        public EstimateLootAction(BaseBehaviour owner) :
            base(owner, NAME, BehaviourActionContext.CurrentHunter | BehaviourActionContext.EnemyHunter)
        {
        }

        /// <summary>
        /// Works for both contexts the action is registered for; any other context, or an id that
        /// matches no hunter, ends in "Hunter not found" and false.
        /// </summary>
        public override bool Execute(BehaviourActionRequest request)
        {
            string hunterName = null, hunterColor = null;
            if (request.Context == BehaviourActionContext.CurrentHunter)
            {
                var curHunter = GameBehaviourService.FindMyHunter(request.ContextId);
                if (curHunter != null)
                {
                    // Own hunters are looked up later by Name, enemies by full name, so hunterName
                    // must be the form the path queries expect.
                    hunterName = curHunter.Name;
                    // The colour is lower-cased because it is used as a CSS class in the message
                    // markup.
                    hunterColor = curHunter.Color.ToString().ToLower();
                }
            }
            else if (request.Context == BehaviourActionContext.EnemyHunter)
            {
                var enemyHunter = GameBehaviourService.FindHunter(null, request.ContextId);
                if (enemyHunter != null)
                {
                    hunterName = enemyHunter.GetFullName();
                    hunterColor = enemyHunter.Team.Color.ToString().ToLower();
                }
            }

            if (hunterName != null)
            {
                // The actual path and the queued moves are estimated separately; the queued moves
                // are first turned into a path with ComputePath. For example, cells
                // (1,1),(1,2),(1,1) holding 2 and 3 loot give 5, not 7.
                var path = GameBehaviourService.GetHunterPath(hunterName);
                var estimatedLoot = ComputePathLoot(path);

                var queuedPath = GameBehaviourService.ComputePath(GameBehaviourService.GetHunterQueuedPath(hunterName));
                var queuedEstimatedLoot = ComputePathLoot(queuedPath);

                GameBehaviourService.ShowGUIMessage(GUIMessageType.Information,
                    "Estimated loot on <b class='{3}'>{0}</b>'s path is:<br><u>Actual</u>: <b><i>{1}</i></b> HUC, <u>Queued</u>: <b><i>{2}</i></b> HUC",
                    hunterName, estimatedLoot, queuedEstimatedLoot, hunterColor);

                return true;
            }
            else
            {
                GameBehaviourService.ShowGUIMessage(GUIMessageType.Error, "Hunter not found");
            }

            return false;
        }

        /// <summary>
        /// Counts each cell once via Distinct and reads its loot from the owner's current game
        /// state; null or Path.Empty gives 0.
        /// </summary>
        protected float ComputePathLoot(Path path)
        {
            float estimatedLoot = 0;
            if (path != null && path != Path.Empty)
            {
                var coords = path.Coordinates.Distinct();

                foreach (var coord in coords)
                    estimatedLoot += Owner.CurrentGameState.GetLootAt(coord);
            }

            return estimatedLoot;
        }
    }

    public class CollectAction : BehaviourAction
    {
        public const string NAME = "Collect";

        /// <summary>
        /// RemoveOtherBehaviours and StartNow only steer this action and are stripped before the
        /// parameters are passed to the Collector.
        /// </summary>
        [BehaviourParameter("Remove Other Behaviours", "Check to remove other behaviours, preventing them to interfere with this behaviour", DefaultValue = "on")]
        public bool RemoveOtherBehaviours { get; set; }
        [BehaviourParameter("When Coins End", "Chose what to do when the coins in the target area ends", DefaultValue = "KeepLooting")]
        public HuntercoinME.GalteRen.Collector.Collector.WhenCoinsEndAction WhenCoinsEnd { get; set; }
        [BehaviourParameter("When Arrived At Bank", "Chose what to do when the hunter is arrived to the bank", DefaultValue = "ReturnToTargetArea")]
        public HuntercoinME.GalteRen.Collector.Collector.WhenArrivedAtBankAction WhenArrivedAtBank { get; set; }
        [BehaviourParameter("Start Now", "Send the move immediately. Be careful, this will send current queued moves for all hunters in the team. If false, it will start next block")]
        public bool StartNow { get; set; }

        /// <summary>
        /// TargetArea is the cell the Collector works around; MaxDistanceFromTargetArea, MaxLoot
        /// and MaxBankDistance bound its search and when it goes to a bank, within the ranges given
        /// here.
        /// </summary>
        [BehaviourParameter("Target Area", "X and Y coordinate of the target area", 0, 501, Hint="insert coordinates")]
        public Coordinate TargetArea { get; set; }
        [BehaviourParameter("Max Distance", "The maximum range allowed for the hunter to seek coins, above that range, the hunter will come back to target area", 0, 50, DefaultValue = "5", Hint="insert a distance")]
        public short MaxDistanceFromTargetArea { get; set; }
        [BehaviourParameter("Max Loot", "Maximum loot to collect before going to bank", 0.1f, 99999f, DefaultValue = "100", Hint="insert a loot amount")]
        public float MaxLoot { get; set; }
        [BehaviourParameter("Max Bank Distance", "The maximum distance to search a bank when Max Loot has been reached. Wider the range, slower the computation will be", 1, 100, DefaultValue = "60", Hint="insert max bank distance")]
        public short MaxBankDistance { get; set; }

        public CollectAction(BaseBehaviour owner)
            : base(owner, NAME, BehaviourActionContext.CurrentHunter)
        {
        }

        public override bool Execute(BehaviourActionRequest request)
        {
            if (request.Context == BehaviourActionContext.CurrentHunter)
            {
                var hunter = GameBehaviourService.FindMyHunter(request.ContextId);
                if (hunter != null)
                {
                    // Removal happens before the Collector is assigned, so the new behaviour is
                    // not among those removed.
                    if (RemoveOtherBehaviours)
                    {
                        GameBehaviourService.RemoveAllAssignedBehaviours(hunter.Name);
                        GameBehaviourService.ShowGUIMessage(GUIMessageType.Success, "{0} behaviours removed", hunter.Name);
                    }

                    // Remove RemoveOtherBehaviours and StartNow from parameters, they're not valid for Collector behaviour
                    BehaviourParameterList parameters = GetBehaviourParameters().RemoveParameters(
                        () => RemoveOtherBehaviours,
                        () => StartNow);
                    // The as-cast yields null if the assigned behaviour is not a Collector. In
                    // that case nothing else happens, yet the method still returns true.
                    var collector = AssignBehaviour(hunter.Name, "Collector", parameters) as HuntercoinME.GalteRen.Collector.Collector;
                    if (collector != null)
                    {
                        // Behaviours must be enabled on the hunter for the newly assigned
                        // Collector to act.
                        hunter.BehavioursEnabled = true;

                        GameBehaviourService.LogDebug("Collector behaviour assigned to {0}, performing the update...", hunter.Name);
                        // The update is forced now so the hunter's path exists before the moves
                        // are sent or reported as set.
                        collector.ForceUpdate();

                        if (StartNow)
                        {
                            // The update is sent for the whole team, so queued moves of the other
                            // hunters in the team go out as well.
                            GameBehaviourService.SendTeamUpdates(hunter.Team.Name);
                        }
                        else
                        {
                            GameBehaviourService.ShowGUIMessage(GUIMessageType.Information, "{0} destination path set", hunter.Name);
                        }
                    }
                    return true;
                }
            }

            // Reached only when the context is not CurrentHunter or no own hunter matches the id.
            return false;
        }
    }

    [BehaviourDefinition("Commander", "Create one configuration, and active it, to expose several actions available throught your hunter context menu", false, "1",
        SingleConfiguration = true, Configurable = true)]
    public class Commander : GenericBehaviour
    {
        [BehaviourParameter("GoToBank action Enabled", "Select to enable the GoToBank action", DefaultValue = "on")]
        public bool GoToBankActionEnabled { get; set; }
        [BehaviourParameter("Collect action Enabled", "Select to enable the Collect action", DefaultValue = "on")]
        public bool CollectActionEnabled { get; set; }
        [BehaviourParameter("Estimate Loot action Enabled", "Select to enable the Estimate Loot action", DefaultValue = "on")]
        public bool EstimateLootActionEnabled { get; set; }
        [BehaviourParameter("Shows bank locations and life remaining", "Select to enable the Show Bank List action", DefaultValue = "on")]
        public bool ShowBankListActionEnabled { get; set; }
        [BehaviourParameter("Shows enemies on the map", "Select to enable the Show Enemy List action", DefaultValue = "on")]
        public bool ShowEnemyListActionEnabled { get; set; }
        [BehaviourParameter("Expand current hunter path", "Select to enable the Expand current hunter path List action", DefaultValue = "on")]
        public bool ExpandPathActionEnabled { get; set; }
        [BehaviourParameter("Attach a Scary behaviour", "Select to attach a Scary behaviour to your selected hunter", DefaultValue = "on")]
        public bool ScaryActionEnabled { get; set; }

        /// <summary>
        /// Every action starts enabled, matching the "on" defaults of the parameters.
        /// </summary>
        protected override void InitializeProperties()
        {
            GoToBankActionEnabled = true;
            CollectActionEnabled = true;
            EstimateLootActionEnabled = true;
            ShowBankListActionEnabled = true;
            ShowEnemyListActionEnabled = true;
            ExpandPathActionEnabled = true;
            ScaryActionEnabled = true;
        }

        /// <summary>
        /// Rebuilds the action list from the current parameters; clearing first keeps actions from
        /// piling up when the configuration changes more than once.
        /// </summary>
        protected override void OnConfigurationChanged()
        {
            Actions.Clear();
            if (GoToBankActionEnabled)
                Actions.Add(new GoToBankAction(this));
            if (CollectActionEnabled)
                Actions.Add(new CollectAction(this));
            if (EstimateLootActionEnabled)
                Actions.Add(new EstimateLootAction(this));
            if (ShowBankListActionEnabled)
                Actions.Add(new ShowBankListAction(this));
            if (ShowEnemyListActionEnabled)
                Actions.Add(new ShowEnemyListAction(this));
            if (ExpandPathActionEnabled)
                Actions.Add(new ExpandPathAction(this));
            if (ScaryActionEnabled)
                Actions.Add(new ScaryAction(this));
            // Follow, Go And Destroy and Go To Coordinate are added whatever the parameters say.
            Actions.AddRange(new BehaviourAction[] { new FollowAction(this), new GoAndDestroyAction(this), new GoToCoordinateAction(this) });
        }

        /// <summary>
        /// Left empty: the Commander itself moves nothing and only serves its actions.
        /// </summary>
        protected override void OnComputeLogic()
        {
        }

        /// <summary>
        /// Both list grids are handled the same way, by showing the map cell of the returned
        /// coordinate; any other tag only raises a warning.
        /// </summary>
        protected override void OnExternalDataAction(ExternalDataAction action)
        {
            switch (action.Tag)
            {
                case ShowBankListAction.EXTERNALDATA_BANK_LIST:
                case ShowEnemyListAction.EXTERNALDATA_ENEMY_LIST:
                    // The cast assumes the returned data is a Coordinate, and a value of another
                    // type throws here.
                    var coord = (Coordinate)action.Data;
                    GameBehaviourService.ShowMapCellAt(coord);
                    break;
                default:
                    GameBehaviourService.ShowGUIMessage(GUIMessageType.Warning, "Unknown External data Tag: {0}", action.Tag);
                    break;
            }
        }
    }
}
