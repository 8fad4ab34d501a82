using System;
using System.ComponentModel;

namespace RentaRel.Framework.ComponentModel.DynamicAttributes.Attributes
{
    /// <summary>
    /// Dynamic read only attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DynamicReadOnlyAttribute : BaseDynamicAttribute
    {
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
        public DynamicReadOnlyAttribute(string a_property) : base(a_property)
        {
            
        }

        /// <summary>
        /// Calculates the dynamic value.
        /// </summary>
        /// <returns>Read only attribute for the evaluated value, based on Negate.</returns>
        protected override Attribute OnEvaluateComplete(object value)
        {
            // A value that fails to cast, such as a non-bool object, leaves this false because the
            // exception is swallowed.
            bool readOnlyValue = false;

            try
            {
                string _value = value as string;

                if (_value != null)
                {
                    // When Empty, ReadOnly = false
                    readOnlyValue = !string.IsNullOrEmpty(_value);
                }
                else if (value is int)
                {
                    // Check if in read/write state
                    readOnlyValue = (((int)value) > 1);
                }
                else
                {
                    // ReadOnly by default
                    value = value ?? true;

                    readOnlyValue = (bool)value;
                }
            }
            catch { }  // Swallow errors

            // Negate swaps Yes and No after all of the rules above have been applied.
            if (Negate)
            {
                // Evaluate for negation
                if (readOnlyValue == false)
                    return ReadOnlyAttribute.Yes;
                else
                    return ReadOnlyAttribute.No;
            }
            else
            {
                // Evaluate as is
                if (readOnlyValue == false)
                    return ReadOnlyAttribute.No;
                else
                    return ReadOnlyAttribute.Yes;
            }

        }
    }
}
