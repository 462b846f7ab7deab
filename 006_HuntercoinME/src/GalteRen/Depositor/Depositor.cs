/*
 * Sends a hunter to the nearest reachable bank within MaxBankDistance. Once there, it either waits
 * in the bank (Recycle) or heads back to Home. Idle fires GoToBank straight away. GoingToBank
 * fires ArrivedAtBank, and guards on WhenArrivedAtBank choose Recycle or GoingToHome. Recycle
 * falls back to GoingToBank if the hunter is no longer inside a bank. On every tick,
 * OnComputeLogic stores the hunter's current destination before the base class runs the active
 * state, so each state reads a fresh value.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.GalteRen.Depositor.States;
using System;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.GalteRen.Depositor {
    [BehaviourDefinition("Depositor", "Goes to the near reachable bank, and recycle if needed", false, "1", Configurable = false)]
    public class Depositor : HunterBehaviourStateMachine<Triggers> {

        /// <summary>
        /// Each coordinate is limited to 0..501 by the attribute. InitializeProperties defaults it
        /// to Coordinate.Null.
        /// </summary>
        [BehaviourParameter("Home Location", "X and Y coordinate of the home location, used to go back after having visited a bank, if hunter has not to be recycled", 0, 501, Hint = "insert coordinates")]
        public Coordinate Home { get; set; }

        /// <summary>
        /// Used as the search radius in GoingToBank, and also passed to Nearest there.
        /// </summary>
        [BehaviourParameter("Max Bank Distance", "The maximum distance to search a bank when Max Loot has been reached. Wider the range, slower the computation will be", 1, 100, Hint = "insert max bank distance", DefaultValue = "70")]
        public short MaxBankDistance { get; set; }

        [BehaviourParameter("When Arrived At Bank", "Chose what to do when the hunter is arrived to the bank", DefaultValue = "Recycle")]
        public WhenArrivedAtBankAction WhenArrivedAtBank { get; set; }

        /// <summary>
        /// Recycle if reached Bank, Go back to the house
        /// </summary>
        public enum WhenArrivedAtBankAction { ReturnToHome, Recycle }

        public enum WhenCoinsEndAction { KeepLooting, RemoveBehaviour, GoToBank}

        /// <summary>
        /// Overwritten on every tick in OnComputeLogic, with the value read from the automated
        /// hunter.
        /// </summary>
        public Coordinate CurrentDestination { get; internal set; }

        protected override void InitializeProperties() {
            Home = Coordinate.Null;
            MaxBankDistance = 70;
            WhenArrivedAtBank = WhenArrivedAtBankAction.Recycle;
        }

        /// <summary>
        /// Used by GoingToHome to avoid re-issuing a move when the hunter is already heading to
        /// Home.
        /// </summary>
        internal bool IsGoingHome() {
            return this.CurrentDestination == Home;
        }

        public override string GetInstanceDetails() {
            return String.Format("{0} (dist. {1}) {2} ({3})", ConfigurationReferenceName, this.MaxBankDistance, WhenArrivedAtBank, Home);
        }

        /// <summary>
        /// The destination must be refreshed before base.OnComputeLogic, because the states compare
        /// against it during the same tick.
        /// </summary>
        protected override void OnComputeLogic() {
            CurrentDestination = AutomatedHunter.GetDestination();
            base.OnComputeLogic();
        }

        protected override void ConfigureStates(BehaviourStateMachineConfigurator<Triggers> configuration) {
            configuration
                .State<Idle>()
                    .IsInitialState()
                    .On(Triggers.GoToBank)
                    .GoesTo<GoingToBank>()
                ;

            // Both transitions listen for the same trigger. The enum has exactly two values, so
            // exactly one guard is true and the target state is never ambiguous.
            configuration
                .State<GoingToBank>()
                    .On(Triggers.ArrivedAtBank, () => this.WhenArrivedAtBank == WhenArrivedAtBankAction.Recycle)
                    .GoesTo<Recycle>()
                    .On(Triggers.ArrivedAtBank, () => this.WhenArrivedAtBank == WhenArrivedAtBankAction.ReturnToHome)
                    .GoesTo<GoingToHome>()
                ;

            // A Recycle state that loses its bank re-enters GoingToBank to look for another one.
            configuration
                .State<Recycle>()
                    .On(Triggers.GoToBank)
                    .GoesTo<GoingToBank>()
                ;

            configuration
                .State<End>()
                ;


        }
    }
}
