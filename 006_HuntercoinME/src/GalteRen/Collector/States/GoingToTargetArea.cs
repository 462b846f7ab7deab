/*
 * Collector state that walks the hunter to the target area. Checks run in priority order: a full
 * load wins over arrival, so a hunter that fills up on the way goes straight to the bank. Arrival
 * within range starts searching. Otherwise a move is issued only when the cached destination
 * differs from the target area, which avoids repeating the order while the hunter is en route.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.GalteRen.Collector.States
{
    public class GoingToTargetArea : HunterBehaviourState<HuntercoinME.GalteRen.Collector.Collector, Triggers>
    {
        public override void ComputeStateLogic(HuntercoinME.GalteRen.Collector.Collector context, bool isReentry)
        {
            if (!context.CanMove)
            {
                return;
            }

            if (context.HasReachedMaxLoot())
            {
                context.GameBehaviourService.LogDebug("Stop going to target area, max loot reached. Current loot: {0} (max {1})", context.AutomatedHunter.Loot, context.MaxLoot);
                context.Trigger(Triggers.ReachedMaximumLoot);
                return;
            }

            if (context.IsInTargetAreaRange())
            {
                context.GameBehaviourService.LogDebug("Arrived at target area, starting collecting");
                context.Trigger(Triggers.ArrivedAtTargetArea);
                return;
            }

            if (!context.IsGoingToTargetArea())
            {
                // Re-entering with the wrong destination means an earlier order did not take
                // effect, so the situation is logged and the order is reissued.
                if (isReentry)
                {
                    context.GameBehaviourService.LogDebug("stuck, manual movement change or previous transaction failed?");
                }

                context.GameBehaviourService.LogDebug("Moving toward target area");
                context.GameBehaviourService.MoveTo(context.AutomatedHunter.Name, context.TargetArea);
                return;
            }

            context.GameBehaviourService.LogDebug("Keeps going toward target area");
        }
    }
}
