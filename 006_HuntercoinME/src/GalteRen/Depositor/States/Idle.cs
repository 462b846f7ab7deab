/*
 * Initial state that fires GoToBank on its first tick, so the Depositor starts heading for a bank
 * at once.
 */
using HuntercoinME.Behaviour.SDK;

namespace HuntercoinME.GalteRen.Depositor.States {
    public class Idle : HunterBehaviourState<Depositor, Triggers> {

        public override void ComputeStateLogic(Depositor context, bool isReentry) {
            context
                .Trigger(Triggers.GoToBank);

        }
    }
}
