/*
 * Stores a named set of string property values for one behaviour type under a generated id, and
 * copies those values between a live behaviour object and the dictionary by reflection.
 * ReadFromBehaviourInstance reads each configurable property of a behaviour into a new
 * runtime-generated configuration. LoadToBehaviourInstance writes the stored strings back,
 * converting each one to its property's type and skipping names that have no entry. A
 * configuration can also be built from JSON or fetched by id from the behaviour service, and that
 * lookup throws when nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HuntercoinME.Behaviour.SDK
{
    [Serializable()]
    public class BehaviourConfiguration
    {
        public const string EXTRA_NO_POPUP = "$no-popup$";
        // Defines a configurable property that can be null when assigning
        public const string EXTRA_NULLABLE = "$nullable$";

        public Guid Id { get; set; }
        public string BehaviourName { get; set; }
        public string ConfigurationName { get; set; }


        public Dictionary<string, string> Properties { get; private set; }

        public bool RuntimeGenerated { get; set; }

        /// <summary>
        /// The parameterless form gives a fresh id, RuntimeGenerated false, an empty Properties
        /// dictionary and null names.
        /// </summary>
        internal BehaviourConfiguration() : this(false, null, null) { }
        internal BehaviourConfiguration(bool runtimeGenerated, BehaviourDefinition definition, BehaviourParameterList parameters)
        {
            this.Id = Guid.NewGuid();
            this.RuntimeGenerated = runtimeGenerated;
            // Properties is never null after construction, so the indexer and Add calls can use it
            // directly.
            this.Properties = parameters != null ? parameters.ToStringDictionary() : new Dictionary<string, string>();

            if (definition != null)
            {
                this.BehaviourName = definition.Name;
                // ConfigurationName starts out equal to the behaviour name and can be renamed
                // later.
                this.ConfigurationName = definition.Name;
            }
        }

        public static BehaviourConfiguration Parse(JObject jsonConfiguration)
        {
            return JsonConvert.DeserializeObject<BehaviourConfiguration>(jsonConfiguration.ToString());
        }
        public static BehaviourConfiguration Parse(IGameBehaviourService behaviourService, string behaviourConfigurationId)
        {
            Guid configurationId = Guid.Empty;

            // If the text is not a valid Guid, TryParse leaves Guid.Empty and the lookup still
            // runs with that value.
            Guid.TryParse(behaviourConfigurationId, out configurationId);

            BehaviourConfiguration configuration = behaviourService.GetConfiguration(configurationId);

            if (configuration != null) return configuration;

            var message = string.Format("BehaviourConfiguration Parse error: cannot find the configuration, id {0} not found", configurationId);
            // The message is logged before the throw, so the missing id appears in debug output
            // even if the caller swallows the exception.
            behaviourService.LogDebug(message);

            throw new Exception(message);
        }

        /// <summary>
        /// A missing name returns null instead of throwing, and LoadToBehaviourInstance depends on
        /// this to skip unset properties.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string value = null;
                this.Properties.TryGetValue(propertyName, out value);
                return value;
            }
        }


        internal static BehaviourConfiguration ReadFromBehaviourInstance(BaseBehaviour behaviour)
        {
            var type = behaviour.GetType();
            var definition = behaviour.Manager.GetBehaviourDefinition(type);
            var behaviourConfig = new BehaviourConfiguration(true, definition, null);

            foreach (PropertyInfo property in definition.GetConfigurableProperties())
            {
                object value = property.GetValue(behaviour, null);

                // Properties is empty here because the constructor gets null parameters, so Add
                // only throws if the same property name appears twice.
                behaviourConfig.Properties.Add(property.Name, BehaviourParameterAttribute.ConvertFrom(value));
            }

            return behaviourConfig;
        }

        internal void LoadToBehaviourInstance(BaseBehaviour behaviour)
        {
            var definition = behaviour.Manager.GetBehaviourDefinition(behaviour.GetType());

            behaviour.ConfigurationReferenceName = this.ConfigurationName;
            behaviour.ConfigurationReferenceId = this.Id;
            // A configuration captured from a live instance is runtime generated, so loading it
            // marks the behaviour as edited.
            behaviour.ConfigurationEdited = this.RuntimeGenerated;

            foreach (PropertyInfo property in definition.GetConfigurableProperties())
            {
                var value = this[property.Name];

                if (value != null) property.SetValue(behaviour, BehaviourParameterAttribute.ConvertTo(behaviour.GameBehaviourService, property.PropertyType, value), null);
            }
        }

        public override string ToString()
        {
            return this.ConfigurationName ?? "";
        }
    }
}
