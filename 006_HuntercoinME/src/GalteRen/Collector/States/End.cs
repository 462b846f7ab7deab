/*
 * Terminal state of the Collector: each time it runs, it removes the behaviour from its hunter.
 */
using HuntercoinME.Behaviour.SDK;

namespace HuntercoinME.GalteRen.Collector.States
{
    public class End : HunterBehaviourState<HuntercoinME.GalteRen.Collector.Collector, Triggers>
    {
        public override void ComputeStateLogic(HuntercoinME.GalteRen.Collector.Collector context, bool isReentry)
        {
            context.RemoveMe();
        }
    }
}
