using System;
using HuntercoinME.Behaviour.SDK.StateMachine;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// Fluent set-up of a state machine:
    /// State&lt;A&gt;().IsInitialState().On(trigger, guard).GoesTo&lt;B&gt;().On(...)...
    /// </summary>
    public class BehaviourStateMachineConfigurator<TTrigger>
    {
        private readonly StateMachine<TTrigger> _stateMachine;

        public BehaviourStateMachineConfigurator(StateMachine<TTrigger> stateMachine)
        {
            _stateMachine = stateMachine;
        }

        public StateConfiguration State<TState>() where TState : IState, new()
        {
            // A new configuration object is made on every call, wrapping whatever state the
            // machine's GetState returns for TState.
            return new StateConfiguration(_stateMachine, _stateMachine.GetState<TState>());
        }

        public class StateConfiguration
        {
            private readonly StateMachine<TTrigger> _stateMachine;
            private readonly IState _state;

            internal StateConfiguration(StateMachine<TTrigger> stateMachine, IState state)
            {
                _stateMachine = stateMachine;
                _state = state;
            }

            public StateConfiguration IsInitialState()
            {
                // The machine holds one InitialState, so marking a second state replaces the
                // first; the last call wins.
                _stateMachine.InitialState = _state;
                return this;
            }

            /// <summary>
            /// Nothing is registered yet; the transition is added only when GoesTo is called, and a
            /// null guard is passed on to AddTransition unchanged.
            /// </summary>
            public TransitionConfiguration On(TTrigger trigger, Func<bool> guard = null)
            {
                return new TransitionConfiguration(this, trigger, guard);
            }

            public class TransitionConfiguration
            {
                private readonly StateConfiguration _from;
                private readonly TTrigger _trigger;
                private readonly Func<bool> _guard;

                internal TransitionConfiguration(StateConfiguration from, TTrigger trigger, Func<bool> guard)
                {
                    _from = from;
                    _trigger = trigger;
                    _guard = guard;
                }

                public StateConfiguration GoesTo<TTarget>() where TTarget : IState, new()
                {
                    _from._stateMachine.AddTransition(_from._state, _trigger, _guard, _from._stateMachine.GetState<TTarget>());
                    // Returns the source state's configuration, so a following On(...) adds
                    // another transition from the same state, not from the target.
                    return _from;
                }
            }
        }
    }
}
