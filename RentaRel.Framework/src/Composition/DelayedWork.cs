/*
 * Pairs an asynchronous, cancellable step with its work type, for the caller to run later.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RentaRel.Framework.Composition
{
    public class DelayedWork
    {
        public required DelayedWorkType Type { get; init; }

        public required Func<CancellationToken, Task> Work { get; init; }
    }
}
