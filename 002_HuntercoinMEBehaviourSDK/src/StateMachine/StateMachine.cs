using System;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.Behaviour.SDK.StateMachine
{
    public interface IState
    {
        void Entering(object context, bool isReentry);
        void Exiting(object context);
    }

    /// <summary>
    /// Holds one instance per state type and the transitions between them. A trigger takes the
    /// first transition from the current state whose guard allows it; a trigger with none is
    /// ignored.
    /// </summary>
    public class StateMachine<TTrigger>
    {
        private class Transition
        {
            public IState From;
            public TTrigger Trigger;
            public Func<bool> Guard;
            public IState To;
        }

        private readonly Dictionary<Type, IState> _states = new Dictionary<Type, IState>();
        private readonly List<Transition> _transitions = new List<Transition>();

        public object Context { get; set; }

        /// <summary>
        /// Null until Start.
        /// </summary>
        public IState CurrentState { get; private set; }

        internal IState InitialState { get; set; }

        internal IState GetState<TState>() where TState : IState, new()
        {
            IState state;
            if (!_states.TryGetValue(typeof(TState), out state))
            {
                state = new TState();
                _states.Add(typeof(TState), state);
            }
            return state;
        }

        internal void AddTransition(IState from, TTrigger trigger, Func<bool> guard, IState to)
        {
            _transitions.Add(new Transition { From = from, Trigger = trigger, Guard = guard, To = to });
        }

        public void Start()
        {
            CurrentState = InitialState;
            CurrentState.Entering(Context, false);
        }

        /// <summary>
        /// The new state is current before it is entered, so triggers fired while entering it
        /// start from it.
        /// </summary>
        public void Trigger(TTrigger trigger)
        {
            var from = CurrentState;
            var transition = _transitions.FirstOrDefault(t => t.From == from && EqualityComparer<TTrigger>.Default.Equals(t.Trigger, trigger) && (t.Guard == null || t.Guard()));
            if (transition == null)
                return;

            from.Exiting(Context);
            CurrentState = transition.To;
            CurrentState.Entering(Context, transition.To == from);
        }
    }
}
