/*
 * Maps data records to proxies already created for them. GetOrAdd returns a registered proxy or
 * else calls the materializer without storing its result. Register stores a proxy, and
 * Dictionary.Add throws if the record is already present.
 */
using System;
using System.Collections.Generic;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
  public class RecordMap
  {
    private readonly Dictionary<DataRecord, object> _items = new Dictionary<DataRecord, object>();

    public T GetOrAdd<T>(DataRecord record, Func<DataRecord, T> materializer)
    {
      if (record == null) throw new ArgumentNullException(nameof(record));
      if (_items.TryGetValue(record, out var item))
      {
        // Throws InvalidCastException if the record was registered with a proxy of another type.
        return (T) item;
      }

      return materializer(record);
    }

    public T Register<T>(DataRecord record, T proxy)
    {
      _items.Add(record, proxy);
      return proxy;
    }
  }
}
