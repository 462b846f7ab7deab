/*
 * Runs on each tick of the bank trip. It fires ArrivedAtBank once the hunter is in a bank area;
 * otherwise, if the hunter can move, it chooses a bank and issues the move. With no valid target,
 * it searches the full MaxBankDistance. With a valid target, it only searches for banks strictly
 * closer than that target.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.GalteRen.Depositor.States {
    public class GoingToBank : HunterBehaviourState<Depositor, Triggers> {
        public override void ComputeStateLogic(Depositor context, bool isReentry) {
            if (context.IsInBank()) {
                context.GameBehaviourService.LogDebug("Arrived at bank area");
                context.Trigger(Triggers.ArrivedAtBank);
                return;

            }

            if (context.CanMove) {
                var range = context.MaxBankDistance;
                // True only in Recycle mode, and passed to both the range query and Nearest.
                var skipFull = context.WhenArrivedAtBank == Depositor.WhenArrivedAtBankAction.Recycle;

                Bank newBank; Coordinate previousBankDestination;
                // Outputs the current bank destination when there is one, for the distance-based
                // search below.
                if (!context.IsGoingToValidBank(out previousBankDestination)) {
                    newBank = context.CurrentGameState.GetBanksInRange(context.CurrentHunterPosition, range, skipFull).Nearest(context.GameBehaviourService, context.CurrentHunterPosition, skipFull, range);
                    if (newBank != Bank.Null) {
                        context.GameBehaviourService.LogDebug("Bank found @ {0}", newBank.ToString());
                    } else {
                        context.GameBehaviourService.LogDebug("No valid Banks found, waiting...");
                    }
                } else {
                    var distance = context.CurrentHunterPosition.Distance(previousBankDestination);
                    // The radius is the distance to the current target minus one, so that bank
                    // itself is excluded. For example, a target 12 away gives a search radius of
                    // 11.
                    newBank = context.CurrentGameState.GetBanksInRange(context.CurrentHunterPosition, (short)(distance - 1), skipFull).Nearest(context.GameBehaviourService, context.CurrentHunterPosition, skipFull, range);
                    if (newBank != Bank.Null && newBank.Coordinate != previousBankDestination) {
                        context.GameBehaviourService.LogDebug("New Bank found, closer then previous, @ {0}", newBank.ToString());
                    } else {
                        context.GameBehaviourService.LogDebug("Keep going toward bank...");
                    }
                }
                // When no bank is found, no move is issued, so the hunter keeps any path it
                // already has.
                if (newBank != Bank.Null) {
                    context.GameBehaviourService.MoveTo(context.AutomatedHunter.Name, newBank.Coordinate);
                    // In ReturnToHome mode, a second MoveTo toward Home follows, with the third
                    // argument set to true.
                    if (context.WhenArrivedAtBank == Depositor.WhenArrivedAtBankAction.ReturnToHome) {
                        context.GameBehaviourService.MoveTo(context.AutomatedHunter.Name, context.Home, true);
                    }
                }

            }

        }
    }
}
