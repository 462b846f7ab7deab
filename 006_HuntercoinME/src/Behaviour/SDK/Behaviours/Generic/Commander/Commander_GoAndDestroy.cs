/*
 * Drives the automated hunter to a configured destination and triggers Destroy once the hunter
 * stands on it. Each tick it waits while moves are pending, stops itself if the destination is
 * unset or not walkable, and drops queued moves. It then either destroys or issues a single move
 * toward the destination.
 */
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander
{
    [BehaviourDefinition("Commander_GoAndDestroy", "Go to a target position and trigger destroy", false, "1",
        Configurable = false)]
    public class Commander_GoAndDestroy : HunterBehaviour
    {
        [BehaviourParameter("Destination", "The destination to reach before trigger the destruction")]
        public Coordinate Destination { get; set; }

        protected override void InitializeProperties()
        {
            // Coordinate.Null marks "no destination", so a configuration without one stops on its
            // first tick.
            Destination = Coordinate.Null;
        }

        protected override void OnBeforeFirstComputeLogic()
        {
        }

        protected override void OnComputeLogic()
        {
            // While moves are pending the whole tick is skipped, including the destination checks.
            if (!CanMove)
            {
                GameBehaviourService.LogDebug("Pending moves - behaviour ignored");
                return;
            }

            if (Destination == Coordinate.Null)
            {
                StopBehaviour("No destination specified");
                return;
            }

            if (!CurrentGameState.IsWalkableAt(Destination))
            {
                StopBehaviour("Invalid coordinate, the coordinate must be a walkable one");
                return;
            }

            // Queued moves are cleared before any move or destroy is issued.
            if (HasQueuedMoves)
            {
                GameBehaviourService.LogDebug("Removing Queued moves for current hunter");
                GameBehaviourService.ClearQueuedMove(AutomatedHunter.Name);
            }

            if (CurrentHunterPosition == Destination)
            {
                GameBehaviourService.LogDebug("Destination reached, trigger destroy");
                GameBehaviourService.Destroy(AutomatedHunter.Name);
                GameBehaviourService.ShowGUIMessage(GUIMessageType.Success, "{0} - Destination reached, triggering destroy...", AutomatedHunter.Name);
            }
            else
            {
                // The move is sent only when the hunter is not already heading there, so it is not
                // re-issued every tick.
                if (AutomatedHunter.GetDestination() != Destination)
                {
                    GameBehaviourService.LogDebug("Setting destination");
                    GameBehaviourService.MoveTo(AutomatedHunter.Name, Destination);
                }
            }
        }

        /// <summary>
        /// Logs and shows the reason, then removes this instance by its InstanceId so no further
        /// ticks run.
        /// </summary>
        private void StopBehaviour(string reason)
        {
            GameBehaviourService.LogDebug("{0}, stop following", reason);
            GameBehaviourService.ShowGUIMessage(GUIMessageType.Error, "{0}: {1}, no more going to destroy", AutomatedHunter.Name, reason);
            GameBehaviourService.RemoveAssignedBehaviour(AutomatedHunter.Name, this.InstanceId);
        }
    }
}
