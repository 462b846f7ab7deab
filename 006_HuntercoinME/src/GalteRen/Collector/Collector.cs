/*
 * Configures a hunter behaviour that walks to a target area, collects loot within a radius of it,
 * and heads to a bank once the carried loot reaches a threshold. The configured parameters drive
 * both the guarded transitions and the states, which read them through the context passed to each
 * state. On each logic pass OnComputeLogic first gives way to any enabled Collector with a lower
 * execution order on the same hunter. It then caches the hunter's destination in
 * CurrentDestination before the base state machine runs the current state, so every state sees
 * this pass's destination.
 */
using System;
using System.Linq;
using HuntercoinME.Behaviour;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Collector;
using HuntercoinME.GalteRen.Collector.States;
using HuntercoinME.GalteRen.Common;

namespace HuntercoinME.GalteRen.Collector
{
    [BehaviourDefinition("Collector", "Collect loot near a target area and go back to home when a threshold amount has been reached", false, "1")]
    public class Collector : HunterBehaviourStateMachine<Triggers>
    {
        // Parameters
        [BehaviourParameter("Target Area", "X and Y coordinate of the target area", 0, 501, Hint = "insert coordinates")]
        public Coordinate    TargetArea { get; set; }
        
        [BehaviourParameter("Max Distance", "The maximum range allowed for the hunter to seek coins, above that range, the hunter will come back to target area", 0, 50, Hint = "insert a distance", DefaultValue = "5")]
        public Int16  MaxDistanceFromTargetArea { get; set; }

        [BehaviourParameter("Max Loot", "Maximum loot to collect before going to bank", 0.1f, 99999, Hint = "insert a loot amount", DefaultValue = "100")]
        public Single   MaxLoot { get; set; }

        [BehaviourParameter("Max Bank Distance", "The maximum distance to search a bank when Max Loot has been reached. Wider the range, slower the computation will be", 1, 100, Hint = "insert max bank distance", DefaultValue = "60")]
        public Int16   MaxBankDistance { get; set; }

        [BehaviourParameter("When Coins End", "Chose what to do when the coins in the target area ends", DefaultValue = "KeepLooting")]
        public WhenCoinsEndAction   WhenCoinsEnd { get; set; }

        [BehaviourParameter("When Arrived At Bank", "Chose what to do when the hunter is arrived to the bank", DefaultValue = "ReturnToTargetArea")]
        public WhenArrivedAtBankAction   WhenArrivedAtBank { get; set; }

        public Coordinate CurrentDestination { get; internal set; }
        public CoordinateList TargetLoots { get; internal set; }

        public enum WhenCoinsEndAction {KeepLooting, RemoveBehaviour, GoToBank}
        public enum WhenArrivedAtBankAction {ReturnToTargetArea, Recycle}
        #region Parameters

        /// <summary>
        /// Sets starting values, including a fresh empty TargetLoots list, so SearchingCoins can
        /// read its Count on the first pass without a null check.
        /// </summary>
        protected override void InitializeProperties()
        {
            TargetArea = Coordinate.Null;
            MaxDistanceFromTargetArea = 10;
            MaxLoot = 100;
            MaxBankDistance = 50;

            WhenCoinsEnd = WhenCoinsEndAction.KeepLooting;
            WhenArrivedAtBank = WhenArrivedAtBankAction.ReturnToTargetArea;

            TargetLoots = new CoordinateList();
        }

        #endregion

        /// <summary>
        /// Inclusive range check: with MaxDistanceFromTargetArea 10, a hunter at distance 10 is in
        /// range and one at 11 is not.
        /// </summary>
        internal bool IsInTargetAreaRange()
        {
            return CurrentHunterPosition.Distance(TargetArea) <= MaxDistanceFromTargetArea;
        }

        /// <summary>
        /// True once loot equals or exceeds MaxLoot, e.g. 100 carried against a MaxLoot of 100.
        /// </summary>
        internal bool HasReachedMaxLoot()
        {
            return AutomatedHunter.Loot >= MaxLoot;
        }

        /// <summary>
        /// Compares the destination cached by OnComputeLogic, so it reflects where the hunter was
        /// headed at the start of this pass.
        /// </summary>
        internal bool IsGoingToTargetArea()
        {
            return CurrentDestination == TargetArea;
        }

        internal bool IsDestinationCellWithLoot()
        {
            return CurrentGameState.GetLootAt(CurrentDestination) > 0;
        }

        public override string GetInstanceDetails()
        {
            return string.Format("{0} ({1})x{2} max {3} {4},{5}", ConfigurationReferenceName,
                TargetArea, MaxDistanceFromTargetArea, MaxLoot, this.WhenCoinsEnd, this.WhenArrivedAtBank);
        }

        protected override void OnComputeLogic()
        {
            // Only the earliest enabled Collector by ExecutionOrder acts. The strict less-than
            // keeps this instance from matching itself, and two collectors with equal orders would
            // both run.
            if (AutomatedHunter.Behaviours.OfType<HuntercoinME.GalteRen.Collector.Collector>().Any(b => b.ExecutionOrder < this.ExecutionOrder && b.Enabled))
            {
                GameBehaviourService.LogDebug("Another collector behaviour is active on this hunter before this one, skipping.");
                return;
            }

            // Must come before the base call so the states compare against the current destination
            // rather than last pass's.
            CurrentDestination = AutomatedHunter.GetDestination();

            base.OnComputeLogic();
        }

        /// <summary>
        /// Where one trigger is declared twice with guards, the guard matching the configured
        /// parameter value picks the target state. With KeepLooting, neither CoinAreaHarvested
        /// guard holds, so no transition applies.
        /// </summary>
        protected override void ConfigureStates(BehaviourStateMachineConfigurator<Triggers> configuration)
        {
            configuration.State<Idle>().IsInitialState()
                .On(Triggers.GoToTargetArea).GoesTo<GoingToTargetArea>();

            configuration.State<GoingToTargetArea>()
                .On(Triggers.ArrivedAtTargetArea).GoesTo<SearchingCoins>()
                .On(Triggers.ReachedMaximumLoot).GoesTo<GoingToBank>();

            configuration.State<SearchingCoins>()
                .On(Triggers.ReachedMaximumLoot).GoesTo<GoingToBank>()
                .On(Triggers.OutOfTargetArea).GoesTo<GoingToTargetArea>()
                .On(Triggers.CoinAreaHarvested, ()=> this.WhenCoinsEnd == WhenCoinsEndAction.RemoveBehaviour).GoesTo<End>()
                .On(Triggers.CoinAreaHarvested, () => this.WhenCoinsEnd == WhenCoinsEndAction.GoToBank).GoesTo<GoingToBank>();
                // keep looking for coins logic is inside the relevant state

            configuration.State<GoingToBank>()
                .On(Triggers.ArrivedAtBank, () => this.WhenArrivedAtBank == WhenArrivedAtBankAction.Recycle).GoesTo<Recycle>()
                .On(Triggers.ArrivedAtBank, () => this.WhenArrivedAtBank == WhenArrivedAtBankAction.ReturnToTargetArea).GoesTo<GoingToTargetArea>();

            configuration.State<Recycle>()
                .On(Triggers.GoToBank).GoesTo<GoingToBank>();

            // End declares no outgoing transitions; its state logic removes the behaviour.
            configuration.State<End>();
        }
    }
}
