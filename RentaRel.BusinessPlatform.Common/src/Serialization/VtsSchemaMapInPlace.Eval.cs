using System;
using VTS2.Base;
using VTS2.Base.Data;
using VTS2.Base.Data.Map;
using VTS2.Base.Expression;
using VTS2.Base.Runtime;

namespace RentaRel.BusinessPlatform.Common.Serialization
{
  public partial class VtsSchemaMapInPlace
  {
    /// <summary>
    /// Gets or sets whether the mapped record keeps the schema it came in with.
    /// </summary>
    public bool KeepInputSchema { get; set; }

    /// <summary>
    /// Maps <paramref name="a_record"/> in place with the map, on the thread data <paramref name="a_threadData"/>
    /// (its runner is made on first use); null gives null.
    /// </summary>
    public DataRecord EvalData(SchemaMapInPlace.IMappingThreadData a_threadData, DataRecord a_record)
    {
      if (a_record == null || WrappedMap == null)
        return a_record;
      a_threadData.InputRecord = a_record;
      return new SchemaMapInPlace.Runner(WrappedMap, a_threadData, null).EvalData(a_threadData);
    }

    /// <summary>
    /// Maps <paramref name="a_record"/> in place with the map, on a thread data of its own.
    /// </summary>
    public DataRecord EvalData(DataRecord a_record)
    {
      using (var threadData = new ThreadData())
        return EvalData(threadData, a_record);
    }

    private sealed class ThreadData : SchemaMapInPlace.IMappingThreadData
    {
      public DataRecord InputRecord { get; set; }

      public ExpressionGroupRunner ExpressionRunner { get; set; }

      public IThreadContext ThreadContext => DummyThreadContext.Instance;

      public SchemaMapInPlace.Runner SmipRunner => null;

      public ErrorDescrs Errors { get; } = ErrorDescrs.Create(null);

      public object GetService(Type a_serviceType) => ThreadContext.GetService(a_serviceType);

      public void Dispose()
      {
      }
    }
  }
}
