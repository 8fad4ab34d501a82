using System;

namespace RentaRel.Framework.Mvc.Filters.Attributes
{
    /// <summary>
    /// Marks a controller or action whose rights are decided at run time by its own code, so the
    /// security diagnostics do not report it as lacking a rights attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class DynamicRights : Attribute
    {
    }
}
