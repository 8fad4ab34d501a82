/*
 * Disposable runner that hands out disposable per-thread executors through CreateRunnerThread.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoRunner : IDisposable
{
  ISdoRunnerThread CreateRunnerThread();
}
