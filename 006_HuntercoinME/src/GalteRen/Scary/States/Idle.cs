using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Common;
using System;
using System.Linq;

namespace HuntercoinME.GalteRen.Scary.States
{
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
