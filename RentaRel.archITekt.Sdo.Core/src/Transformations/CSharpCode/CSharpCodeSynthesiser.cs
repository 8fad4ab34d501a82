/*
 * Indexes which generated properties read which record fields, so code generation can ask which
 * properties read a given field or which fields of a record are read at all. The constructor
 * flattens the access descriptors into field, property and record path entries, then groups them
 * by record path and field name. The lookup methods only read that index, and AccessAll replaces
 * the field query so that it reports every field as accessed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
    internal class PathAccessContext
    {
        public enum AccessMode { AccessAll, AccessSelected}
        
        /// <summary>
        /// Built from no descriptors, so AccessedFields reports AccessSelected with no fields.
        /// </summary>
        public static PathAccessContext Empty { get; } = new PathAccessContext(Enumerable.Empty<CSharpSdoAccessDescriptor>());

        public static PathAccessContext AccessAll { get; } = new AllAccessContext();

        public class AccessSet
        {
            /// <summary>
            /// In AccessAll mode Fields is empty, so the list of fields means something only in
            /// AccessSelected mode.
            /// </summary>
            public AccessMode Mode { get; set; }
            public IReadOnlyCollection<FieldSpec> Fields { get; set; }
        }

        private class AllAccessContext : PathAccessContext
        {
            public AllAccessContext() : base(Enumerable.Empty<CSharpSdoAccessDescriptor>())
            {
                
            }
            
            public override AccessSet AccessedFields(string recordPath)
            {
                return new AccessSet()
                {
                    Mode = AccessMode.AccessAll,
                    Fields = Array.Empty<FieldSpec>()
                };
            }
        }

        private class RecordData
        {
            public string Path { get; set; }
            public IReadOnlyDictionary<string, FieldData> Fields { get; set; }
        }

        private class FieldData
        {
            public IReadOnlyCollection<string> AccessFrom { get; set; }
            public FieldSpec Field { get; set; }
        }
        
        private readonly IReadOnlyDictionary<string, RecordData> _data;
        
        public PathAccessContext(IEnumerable<CSharpSdoAccessDescriptor> accessDescriptors)
        {
            if (accessDescriptors == null) throw new ArgumentNullException(nameof(accessDescriptors));

            // A dependency without a parent record throws here and aborts construction; each
            // dependency becomes one entry, so a property listing a field twice appears twice in
            // that field's AccessFrom.
            var all = accessDescriptors.SelectMany(i =>
                   i.Dependencies.Select(j => new
                   {
                       Field = j,
                       AccessFrom = i.PropertyName,
                       RecordPath = (j.ParentRecord ?? throw new Exception("Record field " + j.Name + " has no parent record."))
                           .PathFromRoot().ToString()
                   }));

            // Example: descriptors A reading Customer.Name and B reading Customer.Name and
            // Customer.Id give one record for Customer's path, with Name mapped to [A, B] and Id
            // to [B]; when names repeat, the first FieldSpec is kept.
            _data = all.GroupBy(i => i.RecordPath).ToDictionary(i => i.Key, i => new RecordData
            {
                Path = i.Key,
                Fields = i.GroupBy(j => j.Field.Name).ToDictionary(j => j.Key, j => new FieldData()
                {
                    Field = j.First().Field,
                    AccessFrom = j.Select(k => k.AccessFrom).ToList()
                })
            });
        }
        
        public IEnumerable<string> FindAccessors(FieldSpec field)
        {
            // A field with no parent record throws ArgumentException, and a null schema path
            // throws InvalidOperationException; an unknown record or field name gives an empty
            // sequence instead.
            string recordPath = (field.ParentRecord ?? throw new ArgumentException("Record field " + field.Name + " has no parent record."))
                .PathFromSchemaRootRecord()?.ToString() ?? throw new InvalidOperationException("Field was not added to a schma");

            if (!_data.TryGetValue(recordPath, out var record))
            {
                return Enumerable.Empty<string>();
            }

            if (!record.Fields.TryGetValue(field.Name, out var fieldData))
            {
                return Enumerable.Empty<string>();
            }

            return fieldData.AccessFrom;
        }

        public virtual AccessSet AccessedFields(string recordPath)
        {
            var result = new AccessSet();
            // Each distinct field name of the record appears once; an unknown path gives an empty
            // list, still in AccessSelected mode.
            result.Fields = _data.TryGetValue(recordPath, out var record)
                ? record.Fields.Select(i => i.Value.Field).ToList()
                : Array.Empty<FieldSpec>();
            
            result.Mode = AccessMode.AccessSelected;
            
            return result;
        }
    }

    internal class CSharpSdoAccessDescriptor
    {
        public string PropertyName { get; set; }
        public IReadOnlyCollection<FieldSpec> Dependencies { get; set; }
    }
}
