using System;

namespace RentaRel.archITekt.Sdo.Core.Attributes
{
    /// <summary>
    /// Specicies that a <see cref="AggregateRow"/> column should not be visible in the mapping process.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class HiddenAttribute : Attribute
    {
        /// <summary>
        /// Marker attribute only; it carries no data.
        /// </summary>
        public HiddenAttribute()
        {
        }
    }
}
