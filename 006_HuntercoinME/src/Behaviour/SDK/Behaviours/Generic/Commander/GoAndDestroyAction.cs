/*
 * Menu action that sends one of the player's hunters to a coordinate under the
 * Commander_GoAndDestroy behaviour. Execute can first strip the hunter's other behaviours, then
 * passes only Destination to the new behaviour. It enables behaviours on the hunter and forces an
 * update so the path is set at once. With StartNow the team's pending updates go out immediately;
 * otherwise a notice says the path is set.
 */
using System;
using System.Linq;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander
{
    /// <summary>
    /// Mandatory: Class must inherit from BehaviourAction
    /// Mandatory: Class name must end by Action 
    /// </summary>
    public class GoAndDestroyAction : BehaviourAction
    {
        /// <summary>
        /// Mandatory: Unique name of the Behaviour Action
        /// </summary>
        public const string  NAME = "Go And Destroy";

        #region Go And Destroy Behaviour Parameters
        [BehaviourParameter("Destination", "The destination to reach before trigger the destruction") ]
        public Coordinate Destination { get; set; }

        [BehaviourParameter("Remove Other Behaviours", "Check to remove other behaviours, preventing them to interfere with this behaviour", DefaultValue = "on")]
        public bool RemoveOtherBehaviours { get; set; }

        [BehaviourParameter("Start Now", "Send the move immediately. Be careful, this will send current queued moves for all hunters in the team. If false, it will start next block")]
        public bool StartNow { get; set; }

        #endregion

        /// <summary>
        /// Mandatory: Constructor
        /// </summary>
        /// <param name="owner">The behaviour that owns this action</param>
        public GoAndDestroyAction(BaseBehaviour owner) : base(owner, NAME, BehaviourActionContext.MyHunters) { }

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
                    // Removal runs before assignment, so the new behaviour is not swept away with
                    // the others.
                    if (RemoveOtherBehaviours)
                    {
                        GameBehaviourService.RemoveAllAssignedBehaviours(hunter.Name);
                        GameBehaviourService.ShowGUIMessage(GUIMessageType.Info, "{0} behaviours removed", hunter.Name);
                    }
                    // Only Destination goes to the behaviour; RemoveOtherBehaviours and StartNow
                    // are consumed by this action.
                    BehaviourParameterList behaviours = new BehaviourParameterList().AddParameter(this, p => p.Destination);
                    Commander_GoAndDestroy assignedBehaviour = (Commander_GoAndDestroy)AssignBehaviour(hunter.Name, "Commander_GoAndDestroy", behaviours);
                    if (assignedBehaviour != null)
                    {
                        // Turned on so the newly assigned behaviour runs even if behaviours were
                        // switched off for this hunter, as GoToCoordinateAction does.
                        hunter.BehavioursEnabled = true;
                        GameBehaviourService.LogDebug("Go And Destroy behaviour assigned to {0}, performing the update...", hunter.Name);
                        assignedBehaviour.ForceUpdate();
                        if (StartNow)
                        {
                            // The send covers the hunter's whole team, so other hunters' queued
                            // moves go out too, as the StartNow description warns.
                            GameBehaviourService.SendTeamUpdates(hunter.Team.Name);
                        }
                        else
                        {
                            GameBehaviourService.ShowGUIMessage(GUIMessageType.Notice, "{0} destination path set", hunter.Name);
                        }
                    }
                    // True once the hunter is found, even when assignment returned null.
                    return true;

                }
            }
            return false;
        }
    }
}
