/*
 * Menu action that puts one of the player's hunters under the Depositor behaviour to bring its
 * coins to a bank. Execute follows the same steps as the other commander actions: optional removal
 * of existing behaviours, assignment with this action's parameters, enabling behaviours and a
 * forced update. It then either sends the team's updates at once or shows a notice.
 * IsGoingToValidBank is a separate query that tells whether a hunter's current waypoints already
 * lead to a bank whose bank life covers the trip.
 */
using System;
using System.Linq;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Depositor;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander
{
    /// <summary>
    /// Mandatory: Class must inherit from BehaviourAction
    /// Mandatory: Class name must end by Action 
    /// </summary>
    public class GoToBankAction : BehaviourAction
    {
        /// <summary>
        /// Mandatory: Unique name of the Behaviour Action
        /// </summary>
        public const string  NAME = "Go To Bank";
        #region Go To Bank Behaviour Parameters
        [BehaviourParameter("Remove Other Behaviours", "Check to remove other behaviours, preventing them to interfere with this behaviour", DefaultValue = "on")]
        public bool RemoveOtherBehaviours { get; set; }

        /// <summary>
        /// The attribute bounds each value between 0 and 501.
        /// </summary>
        [BehaviourParameter("Home Location", "X and Y coordinate of the home location, used to go back after having visited a bank, if hunter has not to be recycled", 0, 501, Hint = "insert coordinates", Extra="$current-cell$") ]
        public Coordinate Home { get; set; }

        /// <summary>
        /// The value is bounded 1 to 100 and defaults to 70; per its description, a larger value
        /// makes the bank search slower.
        /// </summary>
        [BehaviourParameter("Max Bank Distance", "The maximum distance to search a bank when Max Loot has been reached. Wider the range, slower the computation will be", 1, 100, Hint = "insert max bank distance", DefaultValue="70")]
        public short MaxBankDistance { get; set; }

        [BehaviourParameter("When Arrived At Bank", "Chose what to do when the hunter is arrived to the bank", DefaultValue = "Recycle")]
        public Depositor.WhenArrivedAtBankAction WhenArrivedAtBank { get; set; }

        [BehaviourParameter("Start Now", "Send the move immediately. Be careful, this will send current queued moves for all hunters in the team. If false, it will start next block")]
        public bool StartNow { get; set; }

        #endregion

        /// <summary>
        /// Mandatory: Constructor
        /// </summary>
        /// <param name="owner">The behaviour that owns this action</param>
        public GoToBankAction(BaseBehaviour owner) : base(owner, NAME, BehaviourActionContext.MyHunters) { }

        /// <summary>
        /// Execute the action with the parameters
        /// </summary>
        public override bool Execute(BehaviourActionRequest request)
        {
            if (request.Context == BehaviourActionContext.MyHunters)
            {
                MyHunter hunter = GameBehaviourService.FindMyHunter(request.ContextId);
                if (hunter != null)
                {
                    if (RemoveOtherBehaviours)
                    {
                        GameBehaviourService.RemoveAllAssignedBehaviours(hunter.Name);
                        GameBehaviourService.ShowGUIMessage(GUIMessageType.Info, "{0} behaviours removed", hunter.Name);
                    }
                    // Home, MaxBankDistance and WhenArrivedAtBank are passed to the Depositor; the
                    // two removed parameters only steer this action.
                    BehaviourParameterList behaviours = this.GetBehaviourParameters().RemoveParameters(() => RemoveOtherBehaviours, () => StartNow);
                    Depositor assignedBehaviour = (Depositor)AssignBehaviour(hunter.Name, "Depositor", behaviours);
                    if (assignedBehaviour != null)
                    {
                        // Turned on so the Depositor runs even if behaviours were switched off for
                        // this hunter.
                        hunter.BehavioursEnabled = true;
                        GameBehaviourService.LogDebug("Depositor behaviour assigned to {0}, performing the update...", hunter.Name);
                        assignedBehaviour.ForceUpdate();
                        if (StartNow)
                        {
                            // The send covers the whole team, not just this hunter, as the
                            // StartNow description warns.
                            GameBehaviourService.SendTeamUpdates(hunter.Team.Name);
                        }
                        else
                        {
                            GameBehaviourService.ShowGUIMessage(GUIMessageType.Notice, "{0} Depositor behaviour set", hunter.Name);
                        }
                    }
                    // True once the hunter is found, even when assignment returned null.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the hunter's waypoints in order and picks the first one whose bank life is
        /// positive and at least both the straight distance and the computed path length from the
        /// hunter. Example: bank life 5 with distance 4 but path length 6 is rejected, while bank
        /// life 6 would pass.
        /// </summary>
        public bool IsGoingToValidBank(Hunter hunter, out Coordinate destinationBankCoordinate)
        {
            // Set first so the out value is Coordinate.Null whenever false is returned, including
            // when the waypoint list is null.
            destinationBankCoordinate = Coordinate.Null;
            if (hunter.CurrentWaypoints != null)
                for (int i = 0; i < hunter.CurrentWaypoints.Count; i++)
                {
                    Coordinate currentWaypoint = hunter.CurrentWaypoints[i];
                    short bankLife = this.Owner.CurrentGameState.GetBankLife(currentWaypoint);
                    // The conditions short-circuit left to right, so ComputePath runs only for
                    // waypoints that already pass the bank-life and straight-distance tests.
                    if (bankLife > 0 && bankLife >= hunter.CurrentPosition.Distance(currentWaypoint) && bankLife >= this.Owner.GameBehaviourService.ComputePath(hunter.CurrentPosition, currentWaypoint).Length)
                    {
                        destinationBankCoordinate = currentWaypoint;
                        return true;
                    }
                }
            return false;
        }
    }
}
