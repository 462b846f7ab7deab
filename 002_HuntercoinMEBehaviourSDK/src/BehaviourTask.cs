using System;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.Behaviour.SDK
{
    [Flags]
    public enum BehaviourTaskFlags
    {
        None = 0,
        /// <summary>
        /// Values are bit flags; a new member must be a distinct power of two to combine with
        /// RemoveOnNextLogic.
        /// </summary>
        RemoveOnNextLogic = 1
    }

    /// <summary>
    /// What a hunter behaviour is doing now, with named arguments.
    /// </summary>
    public class BehaviourTask
    {
        private Dictionary<string, object> _arguments;

        public string Action { get; set; }
        public BehaviourTaskFlags Flags { get; set; }
        public HunterBehaviour Owner { get; private set; }
        public int Priority { get; private set; }

        public BehaviourTask(string action, Dictionary<string, object> arguments, HunterBehaviour owner, int priority, BehaviourTaskFlags flags)
        {
            this.Action = action;
            this.Owner = owner;
            this.Priority = priority;
            this.Flags = flags;
            SetArguments(arguments);
        }

        /// <summary>
        /// A missing name reads as null.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                // TryGetValue leaves value null on a miss, so the getter never throws for an
                // unknown name; the setter adds or overwrites.
                _arguments.TryGetValue(name, out value);
                return value;
            }
            set { _arguments[name] = value; }
        }

        public void SetArguments(Dictionary<string, object> arguments)
        {
            // A null map becomes an empty one, so the indexer and ToString always have a
            // dictionary to work on.
            _arguments = arguments ?? new Dictionary<string, object>();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}) [{2}]", Action, Flags, string.Join(", ", _arguments.Select(a => a.Key + "=" + a.Value)));
        }
    }
}
