/*
 * Turns an attribute on a component class into a MEF export under the IApplicationComponent
 * contract, carrying the name, targets, source and dependency names that the component manager
 * filters, groups and orders by. The single-target constructors funnel into the array constructor,
 * which validates and stores everything.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using RentaRel.Framework;

namespace RentaRel.Framework.Composition
{
    [MetadataAttribute]
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public abstract class ApplicationComponentMetadataBaseAttribute : ExportAttribute, IApplicationComponentMetadata
    {
        protected ApplicationComponentMetadataBaseAttribute(string a_componentName, string a_target, ApplicationComponentSource a_componentSource, params string[] a_dependencies)
            : this(a_componentName, new[] { a_target }, a_componentSource, a_dependencies)
        { }

        /// <summary>
        /// The enum value is turned into target strings by ToStringsArray before validation.
        /// </summary>
        protected ApplicationComponentMetadataBaseAttribute(string a_componentName, Enum a_target, ApplicationComponentSource a_componentSource, params string[] a_dependencies)
            : this(a_componentName, a_target.ToStringsArray(), a_componentSource, a_dependencies)
        { }

        protected ApplicationComponentMetadataBaseAttribute(string a_componentName, string[] a_targets, ApplicationComponentSource a_componentSource, params string[] a_dependencies)
            : base(typeof(IApplicationComponent))
        {
            // A blank name is rejected because names are the dependency lookup keys.
            if (String.IsNullOrWhiteSpace(a_componentName))
                throw new ArgumentNullException(nameof(a_componentName));

            // Null, empty, or any blank entry fails, so every component has at least one usable
            // target.
            if (a_targets == null || a_targets.Length == 0 || a_targets.Any(t => String.IsNullOrWhiteSpace(t)))
                throw new ArgumentNullException(nameof(a_targets));

            ComponentName = a_componentName;
            Targets = a_targets;
            ComponentSource = a_componentSource;
            // Dependencies may be empty but not null; a null only arrives when the caller passes
            // it explicitly.
            Dependencies = a_dependencies ?? throw new ArgumentNullException(nameof(a_dependencies));
        }

        public string[] Targets { get; private set; }
        public ApplicationComponentSource ComponentSource { get; private set; }
        public string ComponentName { get;  private set; }
        public string[] Dependencies { get; private set; }
    }
}
