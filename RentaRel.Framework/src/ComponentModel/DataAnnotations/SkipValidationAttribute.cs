/*
 * Marker attribute with no data, allowed once on any target and inherited.
 */
using System;

namespace RentaRel.Framework.ComponentModel.DataAnnotations
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class SkipValidationAttribute : Attribute
    {
        public SkipValidationAttribute()
        {
        }
    }
}
