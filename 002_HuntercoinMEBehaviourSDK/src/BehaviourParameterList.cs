/*
 * Collects named values in a case-insensitive dictionary and converts them to strings for
 * transport. The list can be filled from a behaviour's or an action's properties marked with
 * BehaviourParameterAttribute, from all public properties of any object, or from single properties
 * picked with a lambda. Entries can be removed by name or by lambda, and ToStringDictionary
 * renders each value through BehaviourParameterAttribute.ConvertFrom. The add and remove methods
 * return the list so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace HuntercoinME.Behaviour.SDK
{
    public class BehaviourParameterList
    {
        private Dictionary<string, object> _propertiesDictionary;

        public BehaviourParameterList()
        {
            // Keys ignore case, so "Speed" and "speed" are the same entry, and adding both with
            // Add throws ArgumentException.
            _propertiesDictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public BehaviourParameterList(BaseBehaviour behaviourInstance)
            : this()
        {
            Initialize(behaviourInstance);
        }

        public BehaviourParameterList(BehaviourAction behaviourActionInstance)
            : this()
        {
            Initialize(behaviourActionInstance);
        }

        private void Initialize(object instance)
        {
            // get all properties with a BehaviourParameter attribute
            var propInfos = instance.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(prop => Attribute.IsDefined(prop, typeof(BehaviourParameterAttribute)));

            // Non-public marked properties are included too; Add throws if two of them collide
            // ignoring case.
            foreach (var propertyInfo in propInfos)
            {
                // Add all parameters to the internal collection
                _propertiesDictionary.Add(propertyInfo.Name, propertyInfo.GetValue(instance, null));
            }
        }

        #region Private methods
        /// <summary>
        /// Accepts a lambda body that is a member access, or a conversion wrapping one, which is
        /// what a value-type property returned as object produces. It throws when the body is
        /// neither, and returns null when the conversion's operand is not a member, so callers must
        /// check.
        /// </summary>
        private MemberExpression GetMemberExpression(LambdaExpression exp)
        {
            var memberExpression = exp.Body as MemberExpression;
            if (memberExpression == null)
            {
                var unaryExpression = exp.Body as UnaryExpression;
                if (unaryExpression == null)
                {
                    throw new TargetException(
                        "Cannot determine the name of a member using an expression because the expression provided cannot be converted to a '" +
                        typeof(UnaryExpression).Name + "'.");
                }
                memberExpression = unaryExpression.Operand as MemberExpression;
            }

            return memberExpression;
        }

        private string GetPropertyName(LambdaExpression propertySelector)
        {
            var expression = GetMemberExpression(propertySelector);

            if (expression == null)
            {
                throw new TargetException(
                    "Cannot determine the name of a member using an expression because the expression provided cannot be converted to a '" +
                    typeof(MemberExpression).Name + "'.");
            }

            return expression.Member.Name;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads every public property through TypeDescriptor, for example those of an anonymous
        /// object. It uses Add, so a name already present throws, unlike AddParameter, which
        /// overwrites. A null instance is ignored.
        /// </summary>
        public void AddParameters(object objectInstance)
        {
            if (objectInstance != null)
            {
                var pds = TypeDescriptor.GetProperties(objectInstance);

                foreach (PropertyDescriptor pd in pds)
                {
                    _propertiesDictionary.Add(pd.Name, pd.GetValue(objectInstance));
                }
            }
        }

        /// <summary>
        /// A null source leaves the list unchanged. The key is the selected property's own name,
        /// and a selector naming a field instead of a property throws TargetException.
        /// </summary>
        public BehaviourParameterList AddParameter<TSource>(TSource sourceObject, Expression<Func<TSource, object>> propertySelector, string parameterName = null)
        {
            if (sourceObject != null)
            {
                var expression = GetMemberExpression(propertySelector);

                if (expression == null)
                {
                    throw new TargetException(
                        "Cannot determine the name of a member using an expression because the expression provided cannot be converted to a '" +
                        typeof(MemberExpression).Name + "'.");
                }

                var propInfo = expression.Member as PropertyInfo;
                if (propInfo != null)
                {
                    // Indexer assignment overwrites an existing entry with the same name ignoring
                    // case.
                    _propertiesDictionary[propInfo.Name] = propInfo.GetValue(sourceObject, null);
                }
                else
                {
                    throw new TargetException(string.Format("Property {0} not found", expression.Member.Name));
                }
            }

            return this;
        }

        /// <summary>
        /// Returns false when no entry matches; matching ignores case.
        /// </summary>
        public bool RemoveParameter(string parameterName)
        {
            return _propertiesDictionary.Remove(parameterName);
        }

        /// <summary>
        /// Only the member name in the selector is used; the property's value is never read.
        /// </summary>
        public BehaviourParameterList RemoveParameter<TProp>(Expression<Func<TProp>> propertySelector)
        {
            RemoveParameter(GetPropertyName(propertySelector));

            return this;
        }
        
        public BehaviourParameterList RemoveParameters(params Expression<Func<object>>[] propertySelectors)
        {
            foreach (var propertySelector in propertySelectors)
            {
                RemoveParameter(GetPropertyName(propertySelector));
            }

            return this;
        }

        /// <summary>
        /// The result uses the default case-sensitive comparer. Source keys are already unique
        /// ignoring case, so no Add here can collide.
        /// </summary>
        public Dictionary<string, string> ToStringDictionary()
        {
            var result = new Dictionary<string, string>();

            foreach (var kvp in _propertiesDictionary)
            {
                result.Add(kvp.Key, BehaviourParameterAttribute.ConvertFrom(kvp.Value));
            }

            return result;
        }

        #endregion

    }
}
