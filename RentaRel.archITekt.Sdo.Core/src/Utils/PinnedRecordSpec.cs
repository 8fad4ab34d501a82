/*
 * While alive, makes the given record its schema's root, and Dispose puts the previous root back.
 * If the schema had no root, neither step changes anything. A second Dispose does nothing, because
 * the saved root is cleared.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public class PinnedRecordSpec : IDisposable
  {
    readonly RecordSpec _record;
    readonly SchemaSpec _schema;
    RecordSpec _root;

    public PinnedRecordSpec(RecordSpec record)
    {
      _schema = record.Schema;
      _root = _schema.RootRecord;
      _record = record;

      if (_root == null)
      {
        return;
      }

      record.Schema.RootRecord = record;
    }

    public void Dispose()
    {
      if (_root == null)
      {
        return;
      }

      _schema.RootRecord = _root;
      _root = null;
    }

    public static implicit operator RecordSpec(PinnedRecordSpec value)
    {
      return value._record;
    }
  }
}
