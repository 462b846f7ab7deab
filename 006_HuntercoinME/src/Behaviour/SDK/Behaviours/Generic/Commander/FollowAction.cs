/*
 * Menu action that makes one of the player's hunters follow another hunter. Execute accepts only
 * requests about an own hunter and refuses a target with the same name. It then hands its Target
 * and KeepDistance parameters to a new Commander_Follower behaviour. A forced update starts the
 * following at once instead of waiting for the next tick.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander
{
    /// <summary>
    /// Mandatory: Class must inherit from BehaviourAction
    /// Mandatory: Class name must end by Action 
    /// </summary>
    public class FollowAction : BehaviourAction
    {
        /// <summary>
        /// Mandatory: Unique name of the Behaviour Action
        /// </summary>
        public const string NAME = "Follow";

        #region Follow Behaviour Parameters
        [BehaviourParameter("Target", "Select the hunter you want to follow", Hint = "Select a target hunter", Extra="$no-popup$$current-target$")]
        public TargetHunter Target { get; set; }

        [BehaviourParameter("Keep Distance", "The distance to keep from the target", 0, 20, Hint = "Select a Distance", DefaultValue = "0")]
        public short KeepDistance { get; set; }

        #endregion

        /// <summary>
        /// Mandatory: Constructor
        /// </summary>
        /// <param name="owner">The behaviour that owns this action</param>
        public FollowAction(BaseBehaviour owner) : base(owner, NAME, BehaviourActionContext.MyHunters) { }

        /// <summary>
        /// Execute the action with the parameters
        /// </summary>
        public override bool Execute(BehaviourActionRequest request)
        {
            if (request.Context == BehaviourActionContext.MyHunters)
            {
                // ContextId is the acting hunter's name, as its use with FindMyHunter shows, so an
                // equal name means the hunter would follow itself.
                if (request.ContextId == Target.HunterName)
                {
                    GameBehaviourService.ShowGUIMessage(GUIMessageType.Error, "Cannot follow yourself!");
                    return false;
                }
                BehaviourParameterList behaviours = this.GetBehaviourParameters();
                MyHunter hunter = GameBehaviourService.FindMyHunter(request.ContextId);
                if (hunter != null)
                {
                    // The cast relies on AssignBehaviour returning a Commander_Follower for that
                    // name. A null result skips the update, but true is still returned because the
                    // hunter was found.
                    Commander_Follower assignedBehaviour = (Commander_Follower)AssignBehaviour(hunter.Name, "Commander_Follower", behaviours);
                    if (assignedBehaviour != null)
                    {
                        GameBehaviourService.LogDebug("Follower behaviour assigned to {0}, performing the update...", hunter.Name);
                        assignedBehaviour.ForceUpdate();
                    }
                    return true;
                }
            }
            // False covers any other context and names that match no own hunter.
            return false;
        }
    }
}
