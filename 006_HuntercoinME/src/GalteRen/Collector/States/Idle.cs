/*
 * Initial state of the Collector; it fires GoToTargetArea right away, so the first pass sends the
 * hunter toward the target area.
 */
using HuntercoinME.Behaviour.SDK;

namespace HuntercoinME.GalteRen.Collector.States
{
    public class Idle : HunterBehaviourState<HuntercoinME.GalteRen.Collector.Collector, Triggers>
    {
        public override void ComputeStateLogic(HuntercoinME.GalteRen.Collector.Collector context, bool isReentry)
        {
            context.Trigger(Triggers.GoToTargetArea);
        }
    }
}
