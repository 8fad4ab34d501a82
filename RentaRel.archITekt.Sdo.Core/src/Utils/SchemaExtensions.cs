/*
 * Extension helpers for walking, filtering, copying and merging trees of RecordSpec and FieldSpec.
 * Flatten and FlattenWithFields walk a tree depth-first, record before children. The FilterInPlace
 * methods, InsertElementsFrom and ImportField change an existing tree. They rely on
 * CloneWithoutContent and Copy to build detached elements with cloned annotations before attaching
 * them. The remaining members are thin wrappers over schema operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RentaRel.archITekt.Sdo.Core.Annotations;
using VTS2.Base.Data;
using VTS2.Base.Data.CalcLang;
using VTS2.Base.Data.RecordDefFormat;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
    public static class SchemaExtensions
    {
        public static IEnumerable<RecordSpec> Flatten(this SchemaSpec schema)
        {
            return schema.RootRecord.Flatten();
        }

        public static IEnumerable<BaseSchemaObject> FlattenWithFields(this SchemaSpec schema)
        {
            return schema.RootRecord.FlattenWithFields();
        }

        /// <summary>
        /// Pre-order: the record itself, then each child subtree in order, through nested iterators
        /// one level per depth of nesting.
        /// </summary>
        public static IEnumerable<RecordSpec> Flatten(this RecordSpec record)
        {
            yield return record;
            foreach (var childRecord in record.ChildRecords.SelectMany(Flatten))
            {
                yield return childRecord;
            }
        }
        /// <summary>
        /// For each record, the order is the record, its own fields, then its child subtrees, so a
        /// field always comes right after its record's earlier fields and before deeper records.
        /// </summary>
        public static IEnumerable<BaseSchemaObject> FlattenWithFields(this RecordSpec record)
        {
            yield return record;
            foreach (var field in record.Fields)
            {
                yield return field;
            }
            foreach (var childRecord in record.ChildRecords.SelectMany(FlattenWithFields))
            {
                yield return childRecord;
            }
        }


		public static SchemaPath PathFromSchemaRootRecord(this BaseSchemaObject baseSchemaObject)
		{
			// Returns null when the object, its Schema or its RootRecord is null; otherwise the
			// path from the root, made absolute.
			return baseSchemaObject?.Schema?.RootRecord == null ? null : baseSchemaObject.PathFrom(baseSchemaObject.Schema.RootRecord).MakeAbsolute();
		}

		public static SchemaPath WithoutPrefferRecord(this SchemaPath path)
		{
			if (!path.PreferRecord)
				return path;

			// Rebuilds the path from the same names and IsAbsolute, passing null and false for the
			// other two arguments.
			return new SchemaPath(path.NamesPath.ToArray(), null, path.IsAbsolute, false);
		}

		public static SchemaSpec FilterFieldsInPlace(this SchemaSpec source,
			Func<FieldSpec, bool> predicate)
		{
			// Returns the same schema instance that was changed, not a copy.
			return source.RootRecord.FilterFieldsInPlace(predicate).Schema;
		}

		public static RecordSpec FilterFieldsInPlace(this RecordSpec source,
			Func<FieldSpec, bool> predicate)
		{
			// ToList snapshots the fields to remove so the collection is not modified while it is
			// enumerated.
			foreach (var f in source.Fields.Where(i=> !predicate(i)).ToList())
			{
				source.Fields.Remove(f);
			}
			foreach (var childRecord in source.ChildRecords)
			{
				childRecord.FilterFieldsInPlace(predicate);
			}
			return source;
		}

		public static SchemaSpec FilterRecordsInPlace(this SchemaSpec source,
			Func<RecordSpec, bool> predicate)
		{
			return source.RootRecord.FilterRecordsInPlace(predicate).Schema;
		}

		public static RecordSpec FilterRecordsInPlace(this RecordSpec source,
			Func<RecordSpec, bool> predicate)
		{

			// Children are filtered before the parent's own list, so the subtree of a record that
			// is removed afterwards is still visited. The record passed in is never tested against
			// the predicate.
			foreach (var childRecord in source.ChildRecords)
			{
				childRecord.FilterRecordsInPlace(predicate);
			}

			foreach (var r in source.ChildRecords.Where(i => !predicate(i)).ToList())
			{
				source.ChildRecords.Remove(r);
			}

			return source;
		}

        public static WorkingRecord ToWorkingRecord(this RecordSpec record)
        {
            return new WorkingRecord(record);
        }

        public static RecordSpec CloneWithoutContent(this RecordSpec record, SchemaSpec schema)
        {
            // Copies the name, Multiple, Mandatory and cloned annotations, but no fields or child
            // records; the copy belongs to the given schema.
            return new RecordSpec(schema, record.Name)
            {
                Multiple = record.Multiple,
                Mandatory = record.Mandatory
            }.AddAnnotationRange(record.Annotations.Select(i => i.CloneAnnotation()));
        }

        public static FieldSpec Copy(this FieldSpec field)
        {
            return new FieldSpec()
            {
                Name = field.Name,
                Type = field.Type,
                Mandatory = field.Mandatory
            }.AddAnnotationRange(field.Annotations.Select(i => i.CloneAnnotation()));
        }

        public static void InsertElementsFrom(this RecordSpec target, RecordSpec source)
        {
            // Internal technical fields and records are skipped at every level of the merge.
            var sourceFields = source.Fields.Where(i => !i.IsInternalTechnical).ToList();
            var sourceRecords = source.ChildRecords.Where(i => !i.IsInternalTechnical).ToList();

            foreach(var field in sourceFields)
            {
                var t = target.Fields[field.Name];
                if(t != null)
                {
                    // An existing target field keeps its own settings and only gains clones of the
                    // source field's annotations.
                    t.AnnotationsAddRange(
                        field.Annotations.Select(i => i.CloneAnnotation())
                        );
                }
                else
                {
                    target.Fields.Add(field.Copy());
                }
            }

            
            var missingInTargetRecords = sourceRecords.Where(i=> !i.IsInternalTechnical && target.ChildRecords[i.Name] == null).ToList();

            foreach (var mIn in missingInTargetRecords)
            {
                // Missing child records are added empty first, so the recursive pass below finds a
                // target child for every source record.
                target.ChildRecords.Add(mIn.CloneWithoutContent(target.Schema));
            }

            foreach (var record in sourceRecords)
            {
                InsertElementsFrom(target.ChildRecords[record.Name], record);
            }
        }

        public static PinnedRecordSpec Pin(this RecordSpec record)
        {
            return new PinnedRecordSpec(record);
        }

        public static PinnedDataRecord Pin(this DataRecord record)
        {
            return new PinnedDataRecord(record);
        }

        public static RecordSpec MarkRuntimeRecursive(this RecordSpec record)
        {
            record.SetRuntimeRecursive();
            return record;
        }

        public static FieldSpec ResolveField(this RecordSpec record, SchemaPath path)
        {
            return (FieldSpec)record.ResolveElement(path);
        }
        
        public static FieldSpec ImportField(this RecordSpec root, FieldSpec field)
        {
            // Parents runs from the nearest parent to the top, so it is reversed and the top
            // record is skipped in favour of root. For a field under Top/A/B, this gives A then B,
            // and each is found by name under root or created empty.
            var parents = field.Parents().Reverse().Skip(1).ToList();

            var parent = root;

            foreach (var p in parents)
            {
                parent = parent.ChildRecords[p.Name] ?? parent.ChildRecords.Add(p.CloneWithoutContent(root.Schema));
            }

            // The field is cloned into root's schema rather than moved.
            return parent.Fields.Add(field.Clone(root.Schema));
        }

        public static BaseSchemaObject DirectChildOrNull(this RecordSpec record, string name)
        {
            // Fields are searched first, so a field wins over a child record with the same name;
            // the result is null if neither exists.
            return record.Fields[name] ?? record.ChildRecords[name] as BaseSchemaObject;
        }

        public static IEnumerable<RecordSpec> Parents(this FieldSpec field)
        {
            var parent = field.ParentRecord;
            // Yields the nearest parent first; yields nothing when the field has no ParentRecord.
            while (parent != null)
            {
                yield return parent;
                parent = parent.ParentRecord;
            }
        }

        public static void Seal(this RecordSpec record)
        {
            record.SetRuntimeRecursive();
            record.FData.BackpropagateMaxIdRecursively();
            record.Freeze();
        }

        public static RecordSpec Root(this RecordSpec item)
        {
            while (item.ParentRecord != null)
            {
                item = item.ParentRecord;
            }
            return item;
        }
        public static RecordSpec CloneInNewSchema(this RecordSpec record)
        {
            var newSchema = record.Schema.Clone();
            // The record is located in the cloned schema by its path from the original root, so
            // the result belongs to the new schema.
            var path = record.PathFrom(record.Schema.RootRecord);

            return newSchema.RootRecord.ResolveRecord(path);
        }

        public static TBso AddOrGet<TBso, TBsoF>(this SchemaObjCollection<TBso, TBsoF> collection, TBso item) where TBso : BaseSchemaObject
            where TBsoF : VTS2.Base.Data.SchemaRT.BaseSchemaObjectF
        {

            // An existing item with the same name wins and the passed item is not added; the
            // caller gets whichever item is in the collection.
            TBso result = collection[item.Name];

            if (result == null)
            {
                result = collection.Add(item);
            }

            return result;
        }

        public static IEnumerable<SchemaError> FatalErrors(this IEnumerable<SchemaError> errors)
        {
            // Lazily keeps only errors whose Status is Fatal.
            return errors.Where(i => i.Status == ErrorStatus.Fatal);
        }
    }
}
