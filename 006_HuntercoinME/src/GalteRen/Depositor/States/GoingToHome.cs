/*
 * Steers the hunter back to Home when it can move and its destination is not already Home. A
 * reentry with some other destination is logged as a possible stuck hunter.
 */
using HuntercoinME.Behaviour.SDK;

namespace HuntercoinME.GalteRen.Depositor.States {
    public class GoingToHome : HunterBehaviourState<Depositor, Triggers> {
        public override void ComputeStateLogic(Depositor context, bool isReentry) {
            if (!context.CanMove)
                return;

            // Checking the destination first means the move is only re-issued after the
            // destination has drifted away from Home.
            if (!context.IsGoingHome()) {
                if (isReentry) {
                    context.GameBehaviourService.LogDebug("stuck, manual movement change or previous transaction failed?");
                }
                context.GameBehaviourService.LogDebug("Moving toward Home location");
                context.GameBehaviourService.MoveTo(context.AutomatedHunter.Name, context.Home);
            } else {
                context.GameBehaviourService.LogDebug("Keeps going toward Home location");
            }

        }
    }
}
