/*
 * Provides base classes for behaviours bound to one automated hunter. HunterBehaviour copies the
 * hunter's position on each update and keeps a single BehaviourTask that SetCurrentTask changes in
 * place. It answers movement questions through the game behaviour service, using the hunter's team
 * name and hunter name. HunterBehaviourStateMachine builds its state machine in the constructor
 * and lets subclasses add states through ConfigureStates. On each logic pass it starts the machine
 * when there is no current state, or otherwise hands the behaviour to the current state, unless
 * OnPreStateMachineUpdate cancels the pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    public abstract class HunterBehaviour : BaseBehaviour
    {
        public MyHunter AutomatedHunter { get; internal set; }
        public Coordinate CurrentHunterPosition { get; protected set; }
        /// <summary>
        /// Pending transactions are checked per team, so one hunter's transaction blocks movement
        /// for every hunter on that team.
        /// </summary>
        public bool CanMove { get { return !this.GameBehaviourService.HasPendingTransactions(this.AutomatedHunter.Team.Name); } }
        public bool HasQueuedMoves { get { return this.GameBehaviourService.HasQueuedMove(this.AutomatedHunter.Name); } }
        public BehaviourTask CurrentTask { get; internal set; }



        public HunterBehaviour()
        {
            // The initial task has an empty action, no arguments and no flags. SetCurrentTask
            // changes this same object and never swaps in a new one.
            this.CurrentTask = new BehaviourTask("", null, this, 0, BehaviourTaskFlags.None);
            this.Enabled = true;
        }

        protected override void OnUpdate()
        {
            // AutomatedHunter must be assigned before the first update, because both the log call
            // and the position read dereference it.
            this.GameBehaviourService.LogDebug("Performing {1} update to {0}", this.Name, this.AutomatedHunter.Name);

            this.CurrentHunterPosition = this.AutomatedHunter.CurrentPosition;
            this.GameBehaviourService.LogDebug("Current Task: {0}", this.CurrentTask.ToString());
        }

        protected override void OnComputeLogicError(Exception exception)
        {
            this.GameBehaviourService.LogError("Error Performing {1} update to {0}", exception, this.Name, this.AutomatedHunter.Name);
        }

        protected override bool OnRequestIncome(MyHunter sender, string request, Dictionary<string, object> arguments)
        {
            return false;
        }

        public void SetCurrentTask(Enum action, Dictionary<string, object> arguments, BehaviourTaskFlags flags)
        {
            // The enum value's name becomes the action string, so both overloads store the action
            // the same way.
            SetCurrentTask(action.ToString(), arguments, flags);
        }

        public void SetCurrentTask(string action, Dictionary<string, object> arguments, BehaviourTaskFlags flags)
        {
            this.CurrentTask.Action = action;
            this.CurrentTask.SetArguments(arguments);
            this.CurrentTask.Flags = flags;

            var index = this.AutomatedHunter.Behaviours.IndexOf(this);
            this.GameBehaviourService.LogDebug("Current Task set: {0}", this.CurrentTask.ToString());
        }

        public void RemoveMe()
        {
            // Enabled is cleared before the manager removes the assignment.
            this.Enabled = false;
            this.Manager.RemoveAssignedBehaviour(this.AutomatedHunter, this);
        }
    }


    public abstract class HunterBehaviourStateMachine<TTrigger> : HunterBehaviour
    {
        protected abstract void ConfigureStates(BehaviourStateMachineConfigurator<TTrigger> configuration);
        StateMachine.StateMachine<TTrigger> StateMachine { get; set; }

        public HunterBehaviourStateMachine()
        {
            // ConfigureStates is an abstract call made from this base constructor, so it runs
            // before the subclass constructor body. Any subclass fields that constructor assigns
            // are not yet set while states are configured.
            this.StateMachine = new StateMachine.StateMachine<TTrigger>();
            this.StateMachine.Context = this;
            this.ConfigureStates(new BehaviourStateMachineConfigurator<TTrigger>(this.StateMachine));
        }

        protected override void OnUpdate()
        {
            // Only the base work happens here; the state machine advances in OnComputeLogic.
            base.OnUpdate();
        }

        public void Trigger(TTrigger trigger)
        {
            this.StateMachine.Trigger(trigger);
        }

        protected virtual void OnPreStateMachineUpdate(CancelEventArgs args)
        {
            // By default the pass is never cancelled. An override can set Cancel to skip the state
            // machine for that pass.
            args.Cancel = false;
        }

        protected void OnStateMachineUpdate()
        {
            // If the current state does not implement IHunterBehaviourState, the cast yields null,
            // so neither branch runs and that state gets no notification.
            var currentState = this.StateMachine.CurrentState as IHunterBehaviourState;

            if (this.StateMachine.CurrentState == null)
            {
                this.StateMachine.Start();
            }
            else if (currentState != null)
            {
                currentState.OnNewGameState(this);
            }
        }

        protected override void OnComputeLogic()
        {
            var args = new CancelEventArgs();
            this.OnPreStateMachineUpdate(args);
            if (!args.Cancel) this.OnStateMachineUpdate();
        }
    }
}
