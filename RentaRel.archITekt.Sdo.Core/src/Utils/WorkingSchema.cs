/*
 * Edits a schema through a WorkingRecord bound to its root record. A schema built from a name is
 * owned by this instance and stays private. A supplied schema is edited in place and can be
 * returned by Unwrap. CreateFrozen returns a cloned runtime copy and leaves the working schema
 * editable.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public class WorkingSchema
  {
    private readonly SchemaSpec _workingSchema;
    private readonly WorkingRecord _record;
    private readonly bool _schemaOwner;

    public WorkingSchema(string name)
    {
      this._workingSchema = new SchemaSpec()
      {
        RootRecord = new RecordSpec()
        {
          Name = name
        }
      };
      this._record = new WorkingRecord(this._workingSchema.RootRecord);
      this._schemaOwner = true;
    }

    public WorkingSchema(SchemaSpec schema)
    {
      // Edits change the supplied schema in place, so a read-only schema is refused up front.
      if (schema.IsReadonly)
        throw new InvalidOperationException("Schema can not be readonly.");

      this._workingSchema = schema;
      this._record = new WorkingRecord(this._workingSchema.RootRecord);
    }

    public SchemaSpec CreateFrozen()
    {
      return this._workingSchema.Clone().SetRuntime();
    }

    /// <summary>
    /// Throws for owned schemas, which are reachable only as frozen clones.
    /// </summary>
    public SchemaSpec Unwrap()
    {
      if (this._schemaOwner)
        throw new InvalidOperationException(
          "Inner schema can be accessed only if such schema was provided during the initialization of working schema instance.");
      return this._workingSchema;
    }

    public void AddOrUpdateField(FieldSpec field, string recordPath)
    {
      this._record.AddOrUpdateField(field, recordPath);
    }

    public void RemoveField(string name, string path)
    {
      this._record.RemoveField(name, path);
    }

    public void RemoveFields(Func<FieldSpec, bool> predicate)
    {
      this._record.RemoveFields(predicate);
    }
  }
}
