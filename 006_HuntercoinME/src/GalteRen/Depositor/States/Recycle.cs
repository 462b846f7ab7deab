/*
 * Keeps the hunter waiting while it stays inside a bank area. If it is no longer in one, the state
 * fires GoToBank, and the machine goes back to searching in GoingToBank.
 */
using HuntercoinME.Behaviour.SDK;

namespace HuntercoinME.GalteRen.Depositor.States {
    
    /// <summary>
    /// The authomated hunter is unloading coins into a bank
    /// </summary>
    public class Recycle : HunterBehaviourState<Depositor, Triggers> {

        public override void ComputeStateLogic(Depositor context, bool isReentry) {
            if (!context.IsInBank()) {
                context.GameBehaviourService.LogDebug("Bank is gone, find another one to recycle there");
                context.Trigger(Triggers.GoToBank);
            } else {
                context.GameBehaviourService.LogDebug("Waiting recycle to happen");
            }
        }
    }
}
