using System;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// Represents a parameter of a BehaviourAction
    /// </summary>
    public abstract class BehaviourActionParameter
    {
        /// <summary>
        /// Parameter name
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Parameter description
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// Parameter possible value with an example
        /// </summary>
        public string Example { get; private set; }
        /// <summary>
        /// Parameter type
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// Create a new BehaviourActionParameter with the specified parameters
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="example"></param>
        /// <param name="type"></param>
        public BehaviourActionParameter(string name, string description, string example, Type type)
        {
            Name = name;
            Description = description;
            Example = example;
            Type = type;
        }
    }

    /// <summary>
    /// Takes the parameter type from T, so the stored Type always matches the generic argument.
    /// </summary>
    public class BehaviourActionParameter<T> : BehaviourActionParameter
    {
        public BehaviourActionParameter(string name, string description, string example) : base(name, description, example, typeof(T))
        {

        }
    }
}
