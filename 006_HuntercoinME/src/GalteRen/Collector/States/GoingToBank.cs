/*
 * Collector state that steers the hunter to a bank once loot is full. Standing on a bank cell
 * fires ArrivedAtBank. Otherwise, when the hunter can move, it keeps a still-valid bank waypoint
 * but looks for a strictly closer bank, or searches the whole MaxBankDistance radius when no
 * waypoint bank is valid, and then issues a move.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.GalteRen.Collector.States
{
    public class GoingToBank : HunterBehaviourState<HuntercoinME.GalteRen.Collector.Collector, Triggers>
    {
        public override void ComputeStateLogic(HuntercoinME.GalteRen.Collector.Collector context, bool isReentry)
        {
            if (context.IsInBank())
            {
                context.GameBehaviourService.LogDebug("Arrived at bank area");
                context.Trigger(Triggers.ArrivedAtBank);
            }
            else if (context.CanMove)
            {
                var range = context.MaxBankDistance;
                // Unscoped banks are included in the search only when the arrival action is
                // Recycle.
                var allowSearchForUnscopedBank = context.WhenArrivedAtBank == HuntercoinME.GalteRen.Collector.Collector.WhenArrivedAtBankAction.Recycle;

                Coordinate destinationBankCoordinate;
                Bank closestValidbank;
                if (context.IsGoingToValidBank(out destinationBankCoordinate) == false)
                {
                    closestValidbank = context.CurrentGameState.GetBanksInRange(context.CurrentHunterPosition, range, allowSearchForUnscopedBank).Nearest(context.GameBehaviourService, context.CurrentHunterPosition, allowSearchForUnscopedBank, range);

                    if (closestValidbank != Bank.Null)
                    {
                        context.GameBehaviourService.LogDebug("Bank found @ {0}", closestValidbank.ToString());
                    }
                    else
                    {
                        context.GameBehaviourService.LogDebug("No valid Banks found, waiting...");
                    }
                }
                else
                {
                    var distanceToDestinationBank = context.CurrentHunterPosition.Distance(destinationBankCoordinate);
                    // Searching up to one cell less than the current bank's distance can only find
                    // strictly nearer banks. For example, a bank 7 away limits the search radius
                    // to 6.
                    closestValidbank = context.CurrentGameState.GetBanksInRange(context.CurrentHunterPosition, (short)(distanceToDestinationBank - 1), allowSearchForUnscopedBank).Nearest(context.GameBehaviourService, context.CurrentHunterPosition, allowSearchForUnscopedBank, range);

                    if (closestValidbank != Bank.Null && closestValidbank.Coordinate != destinationBankCoordinate)
                    {
                        context.GameBehaviourService.LogDebug("New Bank found, closer then previous, @ {0}", closestValidbank.ToString());
                    }
                    else
                    {
                        context.GameBehaviourService.LogDebug("Keep going toward bank...");
                    }
                }

                // When no nearer bank exists, closestValidbank is Bank.Null, so no new order is
                // issued and the existing waypoints stand. When no bank exists at all, the next
                // pass searches again.
                if (closestValidbank != Bank.Null)
                {
                    context.GameBehaviourService.MoveTo(context.AutomatedHunter.Name, closestValidbank.Coordinate);

                    // Register to come after recycling
                    if (context.WhenArrivedAtBank == HuntercoinME.GalteRen.Collector.Collector.WhenArrivedAtBankAction.ReturnToTargetArea)
                    {
                        context.GameBehaviourService.MoveTo(context.AutomatedHunter.Name, context.TargetArea, true);
                    }
                }
            }
        }
    }
}
