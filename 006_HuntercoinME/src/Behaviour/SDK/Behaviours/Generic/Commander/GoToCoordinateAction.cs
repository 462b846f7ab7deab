using System;
using System.Linq;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander
{
    /// <summary>
    /// Mandatory: Class must inherit from BehaviourAction
    /// Mandatory: Class name must end by Action 
    /// </summary>
    public class GoToCoordinateAction : BehaviourAction
    {
        /// <summary>
        /// Mandatory: Unique name of the Behaviour Action
        /// </summary>
        public const string  NAME = "Go To Coordinate";
        #region Go To Coordinate Behaviour Parameters
        [BehaviourParameter("Destination", "X and Y coordinate of the destination", 0, 501, Hint = "insert coordinates") ]
        public Coordinate Destination { get; set; }

        #endregion

        /// <summary>
        /// Mandatory: Constructor
        /// </summary>
        /// <param name="owner">The behaviour that owns this action</param>
        public GoToCoordinateAction(BaseBehaviour owner) : base(owner, NAME, BehaviourActionContext.MyHunters) { }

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
                    // Behaviours stay off after this move. GoToBankAction and GoAndDestroyAction
                    // switch them back on.
                    hunter.BehavioursEnabled = false;
                    GameBehaviourService.MoveTo(hunter.Name, Destination);
                }
            }
            // Always returns true, even for another context or an unknown hunter.
            return true;
        }
    }
}
