/*
 * A concrete, sealed metadata export for application components that takes a single string target;
 * name checks and target checks happen in the base attribute.
 */
using System;
using System.ComponentModel.Composition;


namespace RentaRel.Framework.Composition
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationComponentMetadataAttribute : ApplicationComponentMetadataBaseAttribute
    {
        /// <summary>
        /// Each dependency names another component's ComponentName within the same source.
        /// </summary>
        public ApplicationComponentMetadataAttribute(string a_componentName, string a_target, ApplicationComponentSource a_componentSource, params string[] a_dependencies)
            : base(a_componentName, a_target, a_componentSource, a_dependencies)
        { }
    }
}
