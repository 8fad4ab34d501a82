/*
 * Disposable executor that works on an input and an output DataRecord with a processing context.
 */
using System;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoRunnerThread : IDisposable
{
  void Execute(DataRecord input, DataRecord output, ICurrentProcessingContext context);

  void GatherStatePostExec();
}
