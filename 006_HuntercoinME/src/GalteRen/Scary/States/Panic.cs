using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Common;
using System;
using System.Linq;

namespace HuntercoinME.GalteRen.Scary.States
{
    /// <summary>
    /// Panic state: while an enemy is inside the panic range, the hunter drops its queued move,
    /// shouts a panic line and flees the nearest enemy.
    /// </summary>
    public class Panic : HunterBehaviourState<Scary, Triggers>
    {
        public override void ComputeStateLogic(Scary context, bool isReentry)
        {
            // Transitions are checked before CanMove, so the state can change even while the
            // hunter has moves pending.
            if (context.EnemiesInWarningRange.Count > 0)
            {
                // Enemies are still in warning range but none in panic range, so control
                // passes back to the warning handling.
                if (context.EnemiesInPanicRange.Count == 0)
                {
                    context.Trigger(Triggers.EnemyInWarningRange);
                    return;
                }
            }
            else
            {
                context.GameBehaviourService.LogDebug("No more enemies around, i feel safe...");
                context.Trigger(Triggers.Safe);
                return;
            }

            if (!context.CanMove)
            {
                return;
            }

            // The pending move is cleared so the escape move replaces it instead of queuing
            // behind it.
            context.GameBehaviourService.ClearQueuedMove(context.AutomatedHunter.Name);

            var message = context.GetRandomPanicMessage();
            if (!string.IsNullOrWhiteSpace(message)) context.GameBehaviourService.SendHunterChatMessage(context.AutomatedHunter.Name, message);

            // Ordered by NextDistance, the distance after the enemy's next step. First cannot
            // throw here because the warning set was non-empty above.
            var enemy = context.EnemiesInWarningRange.OrderBy(e => e.NextDistance).First();
            context.RunAwayFromEnemy(enemy.HunterName, context.PanicDistance);
        }
    }
}
