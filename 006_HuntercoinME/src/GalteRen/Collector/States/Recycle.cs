/*
 * Waiting state after reaching a bank with the Recycle action. It idles while the hunter stays on
 * a bank cell and returns to GoingToBank once that cell no longer counts as a bank.
 */
using HuntercoinME.Behaviour.SDK;

namespace HuntercoinME.GalteRen.Collector.States
{
    public class Recycle : HunterBehaviourState<HuntercoinME.GalteRen.Collector.Collector, Triggers>
    {
        public override void ComputeStateLogic(HuntercoinME.GalteRen.Collector.Collector context, bool isReentry)
        {
            if (!context.IsInBank())
            {
                context.GameBehaviourService.LogDebug("Bank is gone, find another one to recycle there");
                context.Trigger(Triggers.GoToBank);
            }
            else
            {
                context.GameBehaviourService.LogDebug("Waiting recycle to happen");
            }
        }
    }
}
