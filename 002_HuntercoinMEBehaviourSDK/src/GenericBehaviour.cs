/*
 * Defines a serializable record for generic configurations and an abstract base for behaviours
 * that are not bound to one hunter. GenericBehaviour logs each update, refuses every incoming
 * request by returning false, and logs logic errors with its name. Its Active parameter reads and
 * writes Enabled directly, so the two values always match. MyTeams reads the manager's list on
 * every access.
 */
using HuntercoinME.Behaviour.SDK.Model;
using System;
using System.Collections.Generic;

namespace HuntercoinME.Behaviour.SDK
{
    [Serializable()]
    public class GenericBehaviourConfiguration
    {
        public Guid Id { get; set; }

        public string BehaviourName;
        public string ConfigurationName;

        public Dictionary<string, string> Properties;

        /// <summary>
        /// Each instance gets a new id and an empty dictionary; JSON deserialization overwrites
        /// them when the input contains those fields.
        /// </summary>
        public GenericBehaviourConfiguration()
        {
            this.Id = Guid.NewGuid();
            this.Properties = new Dictionary<string, string>();
        }

        public static GenericBehaviourConfiguration Parse(Newtonsoft.Json.Linq.JObject jsonConfiguration)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GenericBehaviourConfiguration>(jsonConfiguration.ToString());
        }
    }

    public abstract class GenericBehaviour : BaseBehaviour
    {
        [BehaviourParameter("Active", "When checked, the generic behaviour became active", DefaultValue = "false")]
        internal bool Active { get { return this.Enabled; } set { this.Enabled = value; } }

        protected override void OnUpdate()
        {
            this.GameBehaviourService.LogDebug("Performing update to generic behaviour {0}", this.Name);
        }

        protected override bool OnRequestIncome(MyHunter sender, string request, Dictionary<string, object> arguments)
        {
            return false;
        }

        protected override void OnComputeLogicError(Exception exception)
        {
            this.GameBehaviourService.LogError("Error Performing update to generic behaviour {0}", exception, this.Name);
        }

        public List<MyTeam> MyTeams { get { return this.Manager.MyTeams; } }
    }
}
