using System;
using System.ComponentModel;
using System.Linq;

namespace RentaRel.Framework.ComponentModel.DynamicAttributes.Attributes
{
    /// <summary>
    /// Dynamic browsable attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DynamicBrowsableAttribute : BaseDynamicAttribute
    {
        #region Private Data Members

        private readonly object[] m_compareValues;

        #endregion

        /// <summary>
        /// Negate evaluated value
        /// </summary>
        /// <remarks>
        /// If evaluated value is boolean and true; a determination of false is calculated.
        /// </remarks>
        public bool Negate { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_property">Property to traverse</param>
        /// <remarks>
        /// Pass-through to property-based constructor
        /// </remarks>
        public DynamicBrowsableAttribute(string a_property)
            : base(a_property)
        {
            // By default the property is shown when the watched value equals true.
            m_compareValues = new object[] { true };
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_property">Property to evaluate</param>
        /// <param name="a_compareValues">Comparison values</param>
        /// <remarks>
        /// Pass-through to property-based constructor
        /// </remarks>
        public DynamicBrowsableAttribute(string a_property, params object[] a_compareValues)
            : base(a_property)
        {
            m_compareValues = a_compareValues;
        }

        /// <summary>
        /// Calculates the dynamic value.
        /// </summary>
        /// <returns>Value, if it matches the comparison value, based on Negate.</returns>
        protected override Attribute OnEvaluateComplete(object a_value)
        {
            // If no compareValues are specified, we just compare the value for nulls
            if (m_compareValues == null || m_compareValues.Length == 0)
            {
                // When no compare values are given, the property is visible if the value is
                // non-null, or if it is null when Negate is set.
                if ((a_value != null) == Negate)
                    return BrowsableAttribute.No;

                return BrowsableAttribute.Yes;
            }

            // We cannot compare value to differently typed m_compareValue
            IConvertible _value = a_value as IConvertible;
            // The value is converted to the type of the first compare value so that Equals can
            // match, e.g. an int 1 against a compare value of 1L. A failed conversion throws out
            // of Evaluate.
            object value = _value != null ? Convert.ChangeType(_value, m_compareValues[0].GetType()) : a_value;

            // Visible when any compare value matches, or when none matches if Negate is set.
            if (m_compareValues.Any(c => c.Equals(value)) == Negate)
                return BrowsableAttribute.No;

            return BrowsableAttribute.Yes;
        }
    }
}
