/*
 * Adapts typed state classes to the untyped state machine interfaces. The explicit IState and
 * IHunterBehaviourState members cast the object context to TContext and forward it, throwing
 * InvalidCastException on a wrong type. Entering a state and receiving a new game state both run
 * ComputeStateLogic; a new game state always passes isReentry as true.
 */
using System;
using HuntercoinME.Behaviour.SDK.StateMachine;

namespace HuntercoinME.Behaviour.SDK
{
    public interface IHunterBehaviourState
    {
        void OnNewGameState(Object context);
    }

    public abstract class HunterBehaviourState<TContext, TTrigger> : IHunterBehaviourState, IState
        where TContext : HunterBehaviourStateMachine<TTrigger>
    {
        public abstract void ComputeStateLogic(TContext context, bool isReentry);

        public void Exiting(TContext context)
        {
        }

        void IState.Entering(object context, bool isReentry)
        {
            this.ComputeStateLogic((TContext)context, isReentry);
        }

        /// <summary>
        /// Exiting is not virtual, so this interface call always reaches the empty base method,
        /// even if a subclass hides it with new.
        /// </summary>
        void IState.Exiting(object context)
        {
            this.Exiting((TContext)context);
        }

        protected internal void OnNewGameState(TContext context)
        {
            ComputeStateLogic(context, true);
        }

        void IHunterBehaviourState.OnNewGameState(Object context)
        {
            OnNewGameState((TContext)context);
        }
    }
}
