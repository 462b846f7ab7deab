/*
 * Carries a request to run a named behaviour action, with the owning behaviour instance, a
 * context, a context id and string parameters, and turns it into a new action object.
 * CreateRequestAction builds a fresh instance of the template action's runtime type through
 * reflection and copies its name and allowed contexts. ParseRequestParameters then writes each
 * string parameter into the public property of the same name, converting the text according to
 * that property's type. The indexer reads and writes Parameters directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    public sealed class BehaviourActionRequest
    {
        public BehaviourActionContext Context { get; private set; }

        /// <remarks>
        /// "The entity name is the hunter name, or the item name, or the attack name."
        /// </remarks>
        public string ContextId { get; private set; }

        public string ActionName { get; private set; }

        public Guid OwnerBehaviourInstanceId { get; private set; }

        public Dictionary<string, string> Parameters { get; private set; }

        public string this[string parameterName]
        {
            get
            {
                string result = null;
                // TryGetValue leaves result null when the key is absent, so a missing parameter
                // reads as null instead of throwing.
                Parameters.TryGetValue(parameterName, out result);
                return result;
            }
            set
            {
                // Plain indexer assignment adds a new key or overwrites an existing one.
                Parameters[parameterName] = value;
            }
        }

        public BehaviourActionRequest(Guid ownerBehaviourInstanceId, BehaviourActionContext context, string contextId, string actionName, Dictionary<string, string> parameters)
        {
            OwnerBehaviourInstanceId = ownerBehaviourInstanceId;
            Context = context;
            ContextId = contextId;
            ActionName = actionName;
            // A null dictionary becomes an empty one, so the indexer and ParseRequestParameters
            // never need a null check.
            Parameters = parameters != null ? parameters : new Dictionary<string, string>();
        }

        internal BehaviourAction CreateRequestAction(BehaviourAction action, BaseBehaviour owner)
        {
            // Only the template's type is used; its state is not carried over except the two
            // properties copied below. CreateInstance throws MissingMethodException if the action
            // type has no public constructor accepting the owner.
            var actionInstance = (BehaviourAction)Activator.CreateInstance(action.GetType(), owner);

            actionInstance.Name = action.Name;
            actionInstance.AllowedContexts = action.AllowedContexts;
            // Parameters are applied after Name and AllowedContexts, so a parameter whose key
            // matches one of those property names overwrites the copied value.
            ParseRequestParameters(actionInstance);

            return actionInstance;
        }

        private void ParseRequestParameters(BehaviourAction actionInstance)
        {
            var type = actionInstance.GetType();
            foreach (var kvp in Parameters)
            {
                // The lookup is by exact, case-sensitive public property name; a key that matches
                // nothing is only logged and skipped.
                var propInfo = type.GetProperty(kvp.Key);
                if (propInfo != null)
                {
                    if (propInfo.PropertyType == typeof(bool))
                    {
                        // Only the exact text "on" gives true; "true", "On" or an empty string all
                        // give false.
                        propInfo.SetValue(actionInstance, kvp.Value == "on", null);
                    }
                    else if (propInfo.PropertyType == typeof(Coordinate))
                    {
                        // Relies on the explicit string conversion operator that Coordinate
                        // defines.
                        propInfo.SetValue(actionInstance, (Coordinate)kvp.Value, null);
                    }
                    else if (propInfo.PropertyType == typeof(BehaviourConfigurationList))
                    {
                        // List and configuration types are parsed by their own static Parse, given
                        // the action's service for hunter lookups and logging.
                        propInfo.SetValue(actionInstance, BehaviourConfigurationList.Parse(actionInstance.GameBehaviourService, kvp.Value), null);
                    }
                    else if (propInfo.PropertyType == typeof(BehaviourConfiguration))
                    {
                        propInfo.SetValue(actionInstance, BehaviourConfiguration.Parse(actionInstance.GameBehaviourService, kvp.Value), null); ;
                    }
                    else if (propInfo.PropertyType == typeof(BehaviourTargetList))
                    {
                        propInfo.SetValue(actionInstance, BehaviourTargetList.Parse(actionInstance.GameBehaviourService, kvp.Value), null);
                    }
                    else if (propInfo.PropertyType == typeof(TargetHunter))
                    {
                        propInfo.SetValue(actionInstance, (TargetHunter)kvp.Value, null);
                    }
                    else if (propInfo.PropertyType.IsEnum)
                    {
                        // Only enum conversion is guarded: a bad name is logged and the property
                        // keeps the value it had after construction. Exceptions from the other
                        // branches propagate out of CreateRequestAction.
                        try
                        {
                            var value = Enum.Parse(propInfo.PropertyType, kvp.Value);
                            propInfo.SetValue(actionInstance, value, null);
                        }
                        catch (Exception exc)
                        {
                            ((IExplicitLogger)actionInstance.GameBehaviourService).LogErrorExplicit(logSubject: null, exceptionAsInnerDetails: exc, message: "Cannot parse enum of type {0} in behaviour action {1}", args: new object[] { propInfo.PropertyType.Name, ActionName });
                        }
                    }
                    else
                    {
                        // Covers primitives and strings, using the current culture; text such as
                        // "abc" for an int property throws FormatException.
                        propInfo.SetValue(actionInstance, Convert.ChangeType(kvp.Value, propInfo.PropertyType), null);
                    }
                }
                else
                {
                    actionInstance.GameBehaviourService.LogDebug("Behaviour Action problem: Cannot find property {0}", kvp.Key);
                }
            }
        }
    }
}
