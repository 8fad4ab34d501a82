using System;
using System.Collections.Generic;
using System.Reflection;

namespace RentaRel.Framework.ComponentModel.DynamicAttributes
{
    /// <summary>
    /// Base class for dynamic attributes 
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class BaseDynamicAttribute : Attribute, IDynamicAttributeProvider
    {
        #region Private Data Members

        /// <summary>
        /// Name of the property on the container whose value drives this attribute. When null or
        /// empty, no property is read.
        /// </summary>
        private string m_property;
        /// <summary>
        /// Index arguments for an indexed property; null when the property is not indexed.
        /// </summary>
        private object[] m_index;

        #endregion

        /// <summary>
        /// Object that is being browsed on
        /// </summary>
        protected object Container { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        protected BaseDynamicAttribute()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_property">Property to compare</param>
        protected BaseDynamicAttribute(string a_property)
        {
            m_property = a_property;
            m_index = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_property">Property to compare</param>
        /// <param name="a_index">Index, if property is a list</param>
        protected BaseDynamicAttribute(string a_property, int a_index)
        {
            m_property = a_property;
            // The index is boxed into an array because PropertyInfo.GetValue takes index arguments
            // as object[].
            m_index = new object[] { a_index };
        }

        /// <summary>
        /// Method called when the attribute is executed
        /// </summary>
        /// <param name="a_container">Object instance that is being evaluated</param>
        /// <returns>Attribute with proper state</returns>
        public Attribute Evaluate(object a_container)
        {
            // Container is only valid during OnEvaluateComplete and is reset afterwards.
            // Evaluating the same attribute instance concurrently would overwrite it.
            Container = a_container;

            try
            {
                // With no property name, OnEvaluateComplete receives null.
                return OnEvaluateComplete(string.IsNullOrEmpty(m_property) ? null : RuntimeEvaluator.Eval(a_container, m_property, m_index));
            }
            finally
            {
                // Clear the context once finished
                Container = null;
            }
        }

        /// <summary>
        /// Each attribute yields exactly one result to the descriptor.
        /// </summary>
        IEnumerable<Attribute> IDynamicAttributeProvider.Evaluate(object a_container)
        {
            yield return Evaluate(a_container);
        }

        /// <summary>
        /// Method called after the attribute value has been evaluated.
        /// </summary>
        protected abstract Attribute OnEvaluateComplete(object a_value);

        /// <summary>
        /// Internal class for evaluating properties at runtime
        /// </summary>
        private static class RuntimeEvaluator
        {
            /// <summary>
            /// Attempts to evaluate a property.
            /// </summary>
            /// <param name="a_container">Container to evaluate property on</param>
            /// <param name="a_property">Property to retrieve</param>
            /// <param name="a_index">Property index, if it is an indexed property</param>
            public static object Eval(object a_container, string a_property, object[] a_index)
            {
                // Non-public properties are found too. A missing property gives null instead of an
                // exception.
                PropertyInfo info = a_container.GetType().GetProperty(a_property, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                {
                    // Throws when a_index does not match the property's index parameters.
                    return info.GetValue(a_container, a_index);
                }
                return null;
            }
        }
    }
}
