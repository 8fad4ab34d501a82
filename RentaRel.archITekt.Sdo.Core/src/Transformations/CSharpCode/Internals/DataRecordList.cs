/*
 * Read-only list that turns the siblings of a DataRecord into items on demand. Count is the
 * record's sibling count. Each item is built by the materializer the first time its index is read
 * and is kept in an array that is allocated on the first indexer access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
  /// <summary>
  /// Low allocating list implementation that materializes DataRecordProxies from set of DataRecords.
  /// </summary>
  public class DataRecordList<T> : IReadOnlyList<T>
  {
    private readonly DataRecord _record;
    private readonly Func<DataRecord, T> _materializer;
    private T[] _data;

    public DataRecordList(DataRecord record, Func<DataRecord, T> materializer)
    {
      _record = record;
      _materializer = materializer;
    }

    public IEnumerator<T> GetEnumerator()
    {
      // Enumeration goes through the indexer, so enumerating materializes and caches every item.
      return Enumerable.Range(0, Count).Select(i => this[i]).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public int Count => _record.CountSiblings;

    public T this[int index]
    {
      get
      {
        if (_data == null)
        {
          _data = new T[_record.CountSiblings];
        }

        // An empty slot is null, so a materializer that returns null is called again on every read
        // of that index.
        if (_data[index] == null)
        {
          // Index 0 is the record itself; every other index is read through Siblings.
          var siblingRecord = index == 0 ? _record : _record.Siblings[index];
         _data[index] = _materializer(siblingRecord);
        }

        return _data[index];
      }
    }
  }
}
