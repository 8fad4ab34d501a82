/*
 * Declares a service registration through the base attribute, with one target or several.
 */
using System;
using System.ComponentModel.Composition;


namespace RentaRel.Framework.Composition.ServiceLocation
{
    /// <summary>
    /// AllowMultiple lets one class register several service types or targets.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ApplicationServiceMetadataAttribute : ApplicationServiceMetadataBaseAttribute
    {
        /// <summary>
        /// If omitted, the name defaults to null and the scope to PerResolve.
        /// </summary>
        public ApplicationServiceMetadataAttribute(string a_target, Type a_serviceType, string a_name = null, Scope a_scope = Scope.PerResolve)
            : base(a_target, a_serviceType, a_name, a_scope)
        { }

        public ApplicationServiceMetadataAttribute(string[] a_targets, Type a_serviceType, string a_name = null, Scope a_scope = Scope.PerResolve)
            : base(a_targets, a_serviceType, a_name, a_scope)
        { }
    }
}
