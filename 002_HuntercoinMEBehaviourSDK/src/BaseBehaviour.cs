using HuntercoinME.Behaviour.SDK.Model;
using System;
using System.Collections.Generic;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// Life cycle: Initialize runs once, then Update runs after each game update. Subclasses supply
    /// InitializeProperties and OnComputeLogic.
    /// </summary>
    public abstract class BaseBehaviour
    {
        private BehavioursManager _manager;

        private bool _initialized;

        public string ConfigurationReferenceName { get; set; }

        public Guid ConfigurationReferenceId { get; set; }

        public bool ConfigurationEdited { get; internal set; }

        public Guid InstanceId { get; private set; }

        public IGameBehaviourService GameBehaviourService { get; private set; }

        internal BehavioursManager Manager
        {
            get { return _manager; }
            // Assigning the manager also refreshes GameBehaviourService, and null clears it. Every
            // logging path below dereferences that service, so it needs a manager to be set.
            set
            {
                _manager = value;
                if (_manager == null)
                {
                    GameBehaviourService = null;
                }
                else
                {
                    GameBehaviourService = _manager.GameBehaviourService;
                }
            }
        }

        public string Name { get; private set; }

        public string Version { get; protected set; }

        /// <summary>
        /// The name of the behaviour creator
        /// </summary>
        public string Creator { get; protected set; }

        public GameState PreviousGameState { get; private set; }

        public GameState CurrentGameState { get; private set; }

        public List<BehaviourAction> Actions { get; protected set; }

        public bool ListenToRequests { get; private set; }

        public bool IsFirstUpdate { get; private set; }

        public int ExecutionOrder { get; set; }

        public bool Enabled { get; protected set; }

        protected abstract void InitializeProperties();

        protected abstract void OnComputeLogic();

        /// <summary>
        /// The method will initialize the behaviour instance. It will be usually called by the BehaviourManager 
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="behaviourName"></param>
        /// <param name="listenToRequests">If true, this behaviour instance will be informed using the DoRequest method for requests coming from the behaviour manager</param>
        internal void Initialize(BehavioursManager manager, string behaviourName, bool listenToRequests)
        {
            // Manager is assigned before InitializeProperties so subclasses can already use
            // GameBehaviourService there. A repeated call replaces the actions list and resets the
            // order, configuration id and first-update flag.
            InstanceId = Guid.NewGuid();
            Manager = manager;
            ListenToRequests = listenToRequests;
            Name = behaviourName;
            Actions = new List<BehaviourAction>();
            IsFirstUpdate = true;
            ExecutionOrder = 0;
            ConfigurationReferenceId = Guid.Empty;
            ConfigurationEdited = false;
            InitializeProperties();
            _initialized = true;
        }

        /// <summary>
        /// This method will be called by the behaviour manager after each game update.
        /// </summary>
        /// <param name="currentGameState"></param>
        /// <param name="previousGameState"></param>
        internal void Update(GameState currentGameState, GameState previousGameState)
        {
            // Both states are stored before any hook runs, so OnUpdate and the first-update hook
            // see the new state.
            PreviousGameState = previousGameState;
            CurrentGameState = currentGameState;

            OnUpdate();

            if (IsFirstUpdate)
            {
                OnBeforeFirstComputeLogic();
            }

            // Only OnComputeLogic is wrapped. Exceptions from OnUpdate or
            // OnBeforeFirstComputeLogic propagate, and IsFirstUpdate then stays true for the next
            // call.
            try
            {
                OnComputeLogic();
            }
            catch (Exception exc)
            {
                OnComputeLogicError(exc);
            }
            // The flag is cleared even when OnComputeLogic failed, so OnBeforeFirstComputeLogic
            // runs only once per initialization.
            if (IsFirstUpdate)
            {
                IsFirstUpdate = false;
            }
        }

        /// <summary>
        /// This method will be called if the behaviour has listenToResquests set true and an external hunter asked to perform an action with this behaviour
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="request"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        internal bool DoRequest(MyHunter sender, string request, Dictionary<string, object> arguments)
        {
            return OnRequestIncome(sender, request, arguments);
        }

        /// <summary>
        /// If you have defined an action in the behaviour this method will initialize and execute it
        /// </summary>
        /// <param name="action"></param>
        /// <param name="request"></param>
        internal bool PerformAction(BehaviourAction action, BehaviourActionRequest request)
        {
            // A null action logs an error and returns false. A false from OnBeforeExecutingAction
            // cancels with a debug log. Both paths read request.ActionName, so request must not be
            // null.
            if (action != null)
            {
                if (OnBeforeExecutingAction(request))
                    return action.Execute(request);

                GameBehaviourService.LogDebug("Action execution for {0} cancelled by the behaviour instance {1}", request.ActionName ?? "", request.OwnerBehaviourInstanceId);
                return false;
            }
            GameBehaviourService.LogError("Cannot perform action for request {0}", new Exception("Cannot perform action"), request.ActionName ?? "");
            return false;
        }

        /// <summary>
        /// This method is called by the Update method of the behaviour manager
        /// </summary>
        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnComputeLogicError(Exception exception)
        {
            GameBehaviourService.LogError("Error Performing update to behaviour {0}", exception, Name);
        }

        /// <summary>
        /// This method is called once immediately before the first execution of the method OnComputeLogic
        /// </summary>
        protected virtual void OnBeforeFirstComputeLogic()
        {
        }

        /// <summary>
        /// This method is called before performing an action. 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        protected virtual bool OnBeforeExecutingAction(BehaviourActionRequest request)
        {
            return true;
        }

        /// <summary>
        /// This method is called when an external hunter asks to perform an action with this behaviour
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="request"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected virtual bool OnRequestIncome(MyHunter sender, string request, Dictionary<string, object> arguments)
        {
            return false;
        }

        protected virtual void OnBeforeRuntimeConfigurationAssigned(BehaviourConfiguration configuration)
        {
        }

        protected virtual void OnConfigurationChanged(){}

        /// <summary>
        /// Get the details of the configuration associated to this Behaviour. Return empty or null if you don't want to specify more 
        /// </summary>
        /// <returns></returns>
        public virtual string GetInstanceDetails()
        {
            return ConfigurationReferenceName;
        }

        /// <summary>
        /// Assign the Configuration to the behaviour. Will be assigned specific properties (Attached to fields not having the "NoConfigurationImport" attribute)
        /// </summary>
        /// <param name="configuration"></param>
        public void LoadConfiguration(BehaviourConfiguration configuration)
        {
            // The pre-assignment hook runs only for runtime-generated configurations. Its
            // exceptions are logged and loading still continues. OnConfigurationChanged runs after
            // the values are in place.
            if (configuration.RuntimeGenerated)
            {
                try
                {
                    OnBeforeRuntimeConfigurationAssigned(configuration);
                }
                catch (Exception exc)
                {
                    GameBehaviourService.LogError("OnBeforeRuntimeConfigurationAssigned error", exc);
                }
            }
            configuration.LoadToBehaviourInstance(this);
            OnConfigurationChanged();
        }

        /// <summary>
        /// Create a configuration starting from this behaviour and returning it as an object.
        /// </summary>
        /// <returns></returns>
        public BehaviourConfiguration ExportConfiguration()
        {
            return BehaviourConfiguration.ReadFromBehaviourInstance(this);
        }

        /// <summary>
        /// Force an update cycle for this behaviour
        /// </summary>
        public void ForceUpdate()
        {
            // This uses the manager's stored states, so it needs a manager. It counts as a real
            // update and clears IsFirstUpdate.
            Update(Manager.CurrentGameState, Manager.PreviousGameState);
        }

        /// <summary>
        /// This method is called from the behaviour manager when a new pending name update is ready
        /// </summary>
        /// <param name="pendingNameUpdate"></param>
        internal void NewPendingMoveArrived(PendingNameUpdate pendingNameUpdate)
        {
            // Hook exceptions are logged and swallowed, so one behaviour cannot stop the manager
            // from notifying the others.
            try
            {
                OnNewPendingMoveArrived(pendingNameUpdate);
            }
            catch (Exception exc)
            {
                GameBehaviourService.LogError("Error during NewPendingMoveArrived on behaviour {0}, pending names on ({1})", exc, Name, pendingNameUpdate.HunterName);
            }
        }

        /// <summary>
        /// This method is called when a name update is pending.
        /// You should implement this method to predict the enemies moves
        /// </summary>
        /// <param name="pendingNameUpdate"></param>
        protected virtual void OnNewPendingMoveArrived(PendingNameUpdate pendingNameUpdate)
        {
        }

        /// <summary>
        /// This method is called when an external data action has arrived on the target hunters
        /// </summary>
        /// <param name="action"></param>
        public void ExternalDataActionPerformed(ExternalDataAction action)
        {
            // Exceptions are logged and swallowed here as well. The log reads action.Action, so
            // action must not be null.
            try
            {
                OnExternalDataAction(action);
            }
            catch (Exception exc)
            {
                GameBehaviourService.LogError("Error during ExternalDataActionTriggered on action {0} ({1}), generated by {2}", exc, action.Action.ToString(), action.Data, action.BehaviourInstanceId);
            }
        }

        /// <summary>
        /// This method is called when an external data action has arrived on the target hunters
        /// </summary>
        /// <param name="action"></param>
        protected virtual void OnExternalDataAction(ExternalDataAction action)
        {
        }
    }
}
