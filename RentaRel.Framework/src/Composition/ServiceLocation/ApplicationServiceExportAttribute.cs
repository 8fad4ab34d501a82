/*
 * Exports an attributed class to MEF under the object contract; the attribute carries no metadata
 * of its own.
 */
using System;
using System.ComponentModel.Composition;

namespace RentaRel.Framework.Composition.ServiceLocation
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationServiceExportAttribute : ExportAttribute
    {
        public ApplicationServiceExportAttribute()
            : base(typeof(object))
        { }
    }
}
