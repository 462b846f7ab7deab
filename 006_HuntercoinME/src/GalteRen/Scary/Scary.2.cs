using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Common;
using System;
using System.Linq;

namespace HuntercoinME.GalteRen.Scary
{
    namespace States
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

        /// <summary>
        /// RunningAway state: the hunter keeps a warning distance from approaching enemies and
        /// escalates to Panic when one gets close enough.
        /// </summary>
        public class RunningAway : HunterBehaviourState<Scary, Triggers>
        {
            public override void ComputeStateLogic(Scary context, bool isReentry)
            {
                string message;
                // A failed chat message is logged and swallowed, so the transition checks below
                // still run.
                try
                {
                    message = context.GetRandomWarningMessage();
                    if (!string.IsNullOrWhiteSpace(message)) context.GameBehaviourService.SendHunterChatMessage(context.AutomatedHunter.Name, message);
                }
                catch (Exception ex)
                {
                    context.GameBehaviourService.LogError("SendHunterChatMessage error", ex);
                }

                if (context.EnemiesInWarningRange.Count == 0)
                {
                    context.GameBehaviourService.LogDebug("No more enemies around, i feel safe...");
                    context.Trigger(Triggers.Safe);
                    return;
                }

                var nearestEnemies = context.GetNearestEnemies();
                // Either position counts. With current distance 6, next distance 3 and
                // PanicDistance 4, the state switches to panic.
                if (nearestEnemies.Exists(e => Math.Min(e.NextDistance, e.CurrentDistance) <= context.PanicDistance))
                {
                    context.GameBehaviourService.LogDebug("Enemies entering in Panic range!!");
                    context.Trigger(Triggers.EnemyInPanicRange);
                    return;
                }

                if (!context.CanMove)
                {
                    return;
                }

                //first try to move handling enemies that are running closer
                var enemiesComingCloser = context.GetNearestEnemies().Where(e => e.CurrentDistance > e.NextDistance);
                // Only enemies whose next distance is below their current one are handled. If none
                // are approaching, the hunter stays where it is.
                if (enemiesComingCloser.Count() > 0)
                {
                    context.GameBehaviourService.LogDebug("{0} enemies getting closer than before", enemiesComingCloser.Count());
                    var enemy = enemiesComingCloser.OrderBy(e => e.NextDistance).First();
                    context.RunAwayFromEnemy(enemy.HunterName, context.WarningDistance);
                }
            }
        }

        /// <summary>
        /// Idle state: leaves as soon as any enemy enters the warning range.
        /// </summary>
        public class Idle : HunterBehaviourState<Scary, Triggers>
        {
            public override void ComputeStateLogic(Scary context, bool isReentry)
            {
                var start = false;
                start = context.EnemiesInWarningRange.Count > 0;

                if (start)
                {
                    context.Trigger(Triggers.EnemyInWarningRange);
                }
            }
        }
    }
}
