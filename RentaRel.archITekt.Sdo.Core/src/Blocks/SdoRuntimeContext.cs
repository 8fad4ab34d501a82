/*
 * Holds a prepared SDO runtime (schema, root resolver and ordered steps) and hands out per-thread
 * runners. StartThreadRunner asks each step's runner for a thread runner and wraps them all in an
 * SdoRuntimeContextThread. That object passes GatherStatePostExec and Dispose on to every thread
 * runner, in step order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    public class SdoRuntimeContext
    {
        public RecordSpec Schema { get; set; }
        public PathResolver RootResolver { get; set; }
        public IReadOnlyList<RuntimeStep> Steps { get; set; }
        public RecordSpec SdoRoot { get; set; }

        /// <summary>
        /// Steps must be set before this call. ToList creates one thread runner per step right
        /// away, so disposing the returned object releases each of them.
        /// </summary>
        public SdoRuntimeContextThread StartThreadRunner()
        {
            return new SdoRuntimeContextThread(this, Steps.Select(s => new RuntimeStepThread(s, s.Runner.CreateRunnerThread())).ToList());
        }
    }

    public class SdoRuntimeContextThread : IDisposable
    {
        public SdoRuntimeContextThread(SdoRuntimeContext parent, IReadOnlyList<RuntimeStepThread> threadStepRunners)
        {
            Parent = parent;
            ThreadStepRunners = threadStepRunners;
        }

        public SdoRuntimeContext Parent { get; }
        public IReadOnlyList<RuntimeStepThread> ThreadStepRunners { get; }

        public void GatherStatePostExec()
        {
            foreach (var threadRunner in ThreadStepRunners)
                threadRunner.ThreadRunner.GatherStatePostExec();
        }

        public void Dispose()
        {
            foreach (var threadRunner in ThreadStepRunners)
                threadRunner.ThreadRunner.Dispose();
        }
    }

    /// <summary>
    /// Pairs a shared step definition with the thread runner created for it.
    /// </summary>
    public class RuntimeStepThread
    {
        public RuntimeStep Step { get; }
        public ISdoRunnerThread ThreadRunner { get; }

        public RuntimeStepThread(RuntimeStep step, ISdoRunnerThread threadRunner)
        {
            Step = step;
            ThreadRunner = threadRunner;
        }
    }

    public class RuntimeStep
    {
        public PathResolver InputDataResolver { get; set; }
        public PathResolver OutputResolver { get; set; }
        public ISdoRunner Runner { get; set; }
        public bool HandlesMultiRecords { get; set; }
    }
}
