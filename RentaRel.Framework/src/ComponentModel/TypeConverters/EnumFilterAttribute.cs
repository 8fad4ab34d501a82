using System;
using System.Collections.Generic;
using System.Linq;


namespace RentaRel.Framework.ComponentModel.TypeConverters
{
    /// <summary>
    /// Attribute with a list of enum values to exclude from this list. Must be used in conjunction with TypeConverter attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EnumFilterAttribute : Attribute
    {
        /// <summary>
        /// Names are matched against each enum value's ToString(), so they must be the member names
        /// exactly as declared, not descriptions.
        /// </summary>
        public List<String> ExcludedValues { get; }

        /// <summary>
        /// Creates a new instance of the <see cref="EnumFilterAttribute"/> class.
        /// </summary>
        /// <param name="a_enumExcludedValues">The arguments are ember values enum, which should be excluded from the list of displayed values possibilities.</param>
        public EnumFilterAttribute(params string[] a_enumExcludedValues)
        {
            // Keeps the values in the order given; an empty argument list gives an empty list, so
            // nothing is excluded.
            ExcludedValues = a_enumExcludedValues.ToList();
        }
    }
}
