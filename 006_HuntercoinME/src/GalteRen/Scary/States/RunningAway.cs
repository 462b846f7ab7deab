using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Common;
using System;
using System.Linq;

namespace HuntercoinME.GalteRen.Scary.States
{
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
}
