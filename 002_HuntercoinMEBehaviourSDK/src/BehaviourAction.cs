using System;
using System.Collections.Generic;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// Represents an Action that can be accessed throught the web interface
    /// </summary>
    public abstract class BehaviourAction
    {
        /// <summary>
        /// Action execution
        /// </summary>
        /// <param name="request">Action parameters</param>
        /// <returns>Returns true if the requested action has been done successfully</returns>
        public abstract bool Execute(BehaviourActionRequest request);
        /// <summary>
        /// Behaviour that contains this Action
        /// </summary>
        public BaseBehaviour Owner { get; set; }
        /// <summary>
        /// Action name
        /// </summary>
        public string Name { get; internal set; }
        /// <summary>
        /// List of contexts in which this action can be performed
        /// </summary>
        public BehaviourActionContext AllowedContexts { get; internal set; }

        /// <summary>
        /// GameBehaviourService instance
        /// </summary>
        public IGameBehaviourService GameBehaviourService { get { return Owner.GameBehaviourService; } }
        /// <summary>
        /// Contains the informations on the current game
        /// </summary>
        public GameState CurrentGameState { get { return Owner.CurrentGameState; } }

        /// <summary>
        /// Initialize a new instance of the BehaviourAction class with the specified parameters
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="name"></param>
        /// <param name="allowedContexts"></param>
        public BehaviourAction(BaseBehaviour owner, string name, BehaviourActionContext allowedContexts)
        {
            // GameBehaviourService and CurrentGameState read through Owner, so with a null owner
            // both throw until Owner is set.
            this.Owner = owner;
            this.Name = name;
            this.AllowedContexts = allowedContexts;
        }

        /// <summary>
        /// Assign a behaviour to a specified hunter
        /// </summary>
        /// <param name="hunterName"></param>
        /// <param name="behaviourName"></param>
        /// <param name="configurationParameters"></param>
        /// <returns></returns>
        public HunterBehaviour AssignBehaviour(string hunterName, string behaviourName, BehaviourParameterList configurationParameters)
        {
            // Every failure below is logged and returns null, so callers only have to check the
            // result for null.
            MyHunter hunter = GameBehaviourService.FindMyHunter(hunterName);
            if (hunter == null)
            {
                // A null hunter name is logged as an empty string so the message can still be
                // formatted.
                GameBehaviourService.LogError("Error on GenerateHunterBehaviour, cannot find hunter {0} in your troup", null, hunterName ?? "");
                return null;
            }

            BehaviourDefinition behaviourDefinition = Owner.Manager.GetBehaviourDefinition(behaviourName);
            if (behaviourDefinition == null)
            {
                GameBehaviourService.LogError("Error on GenerateHunterBehaviour, {0} behaviour definition not found", null, behaviourName);
                return null;
            }
            // A generic behaviour cannot be bound to one hunter, so only non-generic definitions
            // go on to be assigned.
            if (behaviourDefinition.IsGeneric)
            {
                GameBehaviourService.LogError("Error on GenerateHunterBehaviour, behaviour {0} is a GenericBehaviour, only a HunterBehaviour can be generated", null, behaviourName);
                return null;
            }

            // Subclasses get the new configuration through OnConfigurationCreated before it is
            // handed to the service, so changes made there are part of the assignment.
            var configuration = new BehaviourConfiguration(true, behaviourDefinition, configurationParameters);
            OnConfigurationCreated(configuration);

            // Any exception while the service builds the behaviour is logged with the behaviour
            // type name and turned into null instead of reaching the caller.
            try
            {
                return GameBehaviourService.AssignBehaviour(hunter.Name, configuration, false);
            }
            catch (Exception e)
            {
                GameBehaviourService.LogError("Error on GenerateHunterBehaviour, cannot instantiate the behaviour {0}", e, behaviourDefinition.BehaviourType.Name);
                return null;
            }
        }

        /// <summary>
        /// Get the parameters this action can accept
        /// </summary>
        /// <returns>Returns a list containing the parameters this action can accept</returns>
        public BehaviourParameterList GetBehaviourParameters()
        {
            // A new list is built from this action on every call.
            return new BehaviourParameterList(this);
        }

        /// <summary>
        /// Called following a request of this action that results in a new configuration being created
        /// </summary>
        /// <param name="configuration"></param>
        protected virtual void OnConfigurationCreated(BehaviourConfiguration configuration) { }
    }
}
