using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// Represent the definition of a Behaviour
    /// </summary>
    public class BehaviourDefinition
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool IsGeneric { get; private set; }
        public Type BehaviourType { get; private set; }
        public bool ListenToRequests { get; set; }
        public object ConfigurationInterface { get; private set; }
        public string Icon { get; private set; }
        public bool Configurable { get; private set; }
        public bool SingleConfiguration { get; private set; }
        public bool Unstackable { get; private set; }

        public BehaviourDefinition(BehaviourDefinitionAttribute behaviourDefinitionAttribute, Type behaviourType)
        {
            Name = behaviourDefinitionAttribute.Name;
            Description = behaviourDefinitionAttribute.Description;
            // IsSubclassOf is true only for types derived from GenericBehaviour, not for
            // GenericBehaviour itself.
            IsGeneric = behaviourType.IsSubclassOf(typeof(GenericBehaviour));
            BehaviourType = behaviourType;
            ListenToRequests = behaviourDefinitionAttribute.ListenToRequests;
            Icon = behaviourDefinitionAttribute.Icon;
            Configurable = behaviourDefinitionAttribute.Configurable;
            SingleConfiguration = behaviourDefinitionAttribute.SingleConfiguration;
            Unstackable = behaviourDefinitionAttribute.Unstackable;

            // Built once here, but Params is a deferred query, so the reflection runs again each
            // time it is enumerated.
            ConfigurationInterface = GetBehaviourInterface();
        }

        private object GetBehaviourInterface()
        {
            var parameters = from prop in GetConfigurableProperties()
                             where Attribute.IsDefined(prop, typeof(BehaviourParameterAttribute))
                             let a = (BehaviourParameterAttribute)prop.GetCustomAttributes(typeof(BehaviourParameterAttribute), false).First()
                             select new
                             {
                                 prop.Name,
                                 a.Label,
                                 a.Description,
                                 Type = prop.PropertyType.IsEnum ? "Enum" : prop.PropertyType.Name,
                                 Values = prop.PropertyType.IsEnum ? from t in Enum.GetValues(prop.PropertyType).Cast<int>() select new KeyValuePair<string, int>(Enum.GetName(prop.PropertyType, t), t) : null,
                                 a.DefaultValue,
                                 a.Required,
                                 a.Hint,
                                 a.MaxLenght,
                                 a.MinValue,
                                 a.MaxValue,
                                 Extra = a.Extra
                             };

            return new
            {
                Name,
                Params = parameters
            };
        }

        public IEnumerable<PropertyInfo> GetConfigurableProperties()
        {
            // Public and non-public instance properties count, static ones never do.
            return BehaviourType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(prop => Attribute.IsDefined(prop, typeof(BehaviourParameterAttribute)));
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class BehaviourParameterAttribute : Attribute
    {
        readonly string _label;
        readonly string _description;

        public string Label { get { return _label; } }
        public string Description { get { return _description; } }
        public string Hint { get; set; }
        public int? MaxLenght { get; private set; }
        public float? MinValue { get; private set; }
        public float? MaxValue { get; private set; }
        public string DefaultValue { get; set; }
        public bool Required { get; set; }
        public string Extra { get; set; }

        public BehaviourParameterAttribute(string name, string description)
        {
            _label = name;
            _description = description;
            // Every parameter is required unless Required is set to false.
            Required = true;
        }
        public BehaviourParameterAttribute(string name, string description, float minValue, float maxValue) : this(name, description)
        {
            // MinValue and MaxValue stay null unless this constructor is used.
            MinValue = minValue;
            MaxValue = maxValue;
        }
        public BehaviourParameterAttribute(string name, string description, int maxLength) : this(name, description)
        {
            // MaxLenght stays null unless this constructor is used.
            MaxLenght = maxLength;
        }

        /// <summary>
        /// The output must be text that ConvertTo reads back into the same type. A null value gives
        /// null.
        /// </summary>
        public static string ConvertFrom(object originalValue)
        {
            if (originalValue == null)
                return null;

            var type = originalValue.GetType();
            string res;

            if (type == typeof(bool))
            {
                bool behaviourStatus = (bool)originalValue;
                // True becomes "on" and false becomes "false". ConvertTo treats only the exact
                // text "on" as true, so "true" read back gives false.
                res = behaviourStatus ? "on" : "false";
            }
            else if (type == typeof(Coordinate))
            {
                res = originalValue.ToString();
            }
            else if (type == typeof(BehaviourConfigurationList))
            {
                BehaviourConfigurationList behaviours = (BehaviourConfigurationList)originalValue;
                // An empty list becomes an empty string.
                res = behaviours != null && behaviours.Count > 0 ? behaviours.ToString() : string.Empty;
            }
            else if (type == typeof(BehaviourConfiguration))
            {
                res = originalValue.ToString();
            }
            else if (type == typeof(BehaviourTargetList))
            {
                BehaviourTargetList targetList = (BehaviourTargetList)originalValue;
                res = targetList != null && targetList.Count > 0 ? targetList.ToString() : string.Empty;
            }
            else if (type == typeof(TargetHunter))
            {
                res = originalValue.ToString();
            }
            else if (type.IsEnum)
            {
                res = originalValue.ToString();
            }
            else if (type == typeof(System.Collections.Specialized.StringCollection))
            {
                string jsonString = string.Empty;
                System.Collections.Specialized.StringCollection s = (System.Collections.Specialized.StringCollection)originalValue;
                
                if (s != null)
                {
                    string[] sReadonly = new string[s.Count];
                    s.CopyTo(sReadonly, 0);
                    // Entries are joined with Environment.NewLine. ConvertTo drops empty entries,
                    // so {"a", "", "b"} comes back as {"a", "b"}.
                    jsonString = String.Join(Environment.NewLine, sReadonly);
                }
                res = jsonString;
            }
            else
                res = originalValue.ToString();

            return res;
        }

        public static object ConvertTo(IGameBehaviourService behaviourService, Type convertedType, string value)
        {
            if (convertedType == typeof(bool))
            {
                // Any other text, null included, gives false.
                return value == "on";
            }
            if (convertedType == typeof(Coordinate))
            {
                return (Coordinate)value;
            }
            if (convertedType == typeof(BehaviourConfigurationList))
            {
                return BehaviourConfigurationList.Parse(behaviourService, value);
            }
            if (convertedType == typeof(BehaviourConfiguration))
            {
                return BehaviourConfiguration.Parse(behaviourService, value);
            }
            if (convertedType == typeof(BehaviourTargetList))
            {
                return BehaviourTargetList.Parse(behaviourService, value);
            }
            if (convertedType == typeof(TargetHunter))
            {
                return (TargetHunter)value;
            }
            if (convertedType.IsEnum)
            {
                try
                {
                    // Enum.Parse matches names by case and also accepts numeric text. When parsing
                    // fails, the error is logged and 0 is returned instead of an exception.
                    return Enum.Parse(convertedType, value);
                }
                catch (Exception ex)
                {
                    ((IExplicitLogger)behaviourService).LogErrorExplicit(0, null, null, null, ex, "Cannot parse enum of type {0}", convertedType.Name);
                    return 0;
                }
            }
            if (convertedType == typeof(System.Collections.Specialized.StringCollection))
            {
                // A null value gives an empty collection, not null.
                var s = new System.Collections.Specialized.StringCollection();
                if (value != null) s.AddRange(value.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                return s;
            }

            // Convert.ChangeType uses the current culture, so decimal text such as "1.5" only
            // reads back where the culture matches the one that wrote it.
            return Convert.ChangeType(value, convertedType);
        }

        public static T ConvertTo<T>(IGameBehaviourService behaviourService, string value)
        {
            // Throws InvalidCastException when the converted value is not a T.
            return (T)ConvertTo(behaviourService, typeof(T), value);
        }

    }
}
