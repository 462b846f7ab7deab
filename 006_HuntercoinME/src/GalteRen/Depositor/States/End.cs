/*
 * Terminal state that removes the behaviour from its hunter as soon as it runs.
 */
using HuntercoinME.Behaviour.SDK;

namespace HuntercoinME.GalteRen.Depositor.States {
    public class End : HunterBehaviourState<Depositor, Triggers> {
        public override void ComputeStateLogic(Depositor context, bool isReentry) {
            context.RemoveMe();
        }
    }
}
