/*
 * Temporarily detaches a record from its parent and siblings, and reattaches it on Dispose. A
 * record with no parent is left untouched. Only the first Dispose restores anything, since it then
 * clears the saved parent.
 */
using System;
using System.Collections.Generic;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public class PinnedDataRecord : IDisposable
  {
    readonly DataRecord _record;
    readonly List<DataRecord> _siblings;
    readonly RecordSpecF _recordSpec;
    DataRecord _parent;

    public PinnedDataRecord(DataRecord record)
    {
      _parent = record.Parent;
      _record = record;

      if (_parent == null)
      {
        return;
      }

      _recordSpec = record.RecordSpec;
      _siblings = record.DisconnectSiblings();
      record.Parent = null;
    }

    public void Dispose()
    {
      if (_parent == null)
      {
        return;
      }

      // Reapplies the spec captured before detaching, then the sibling links, and only then the
      // parent.
      _record.ForceSetSchema(_recordSpec);
      DataRecord.ConnectSiblings(_siblings);
      _record.Parent = _parent;
      _parent = null;
    }

    public static implicit operator DataRecord(PinnedDataRecord value)
    {
      return value._record;
    }
  }
}
