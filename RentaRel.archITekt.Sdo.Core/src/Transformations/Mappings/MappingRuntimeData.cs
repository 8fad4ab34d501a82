/*
 * Holds what a mapping needs at run time and runs the wrapped inner runner once per thread,
 * translating records on the way in and out. Each ThreadRunner owns one inner runner thread, while
 * the schemas, maps and renames are shared from the parent.
 */
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings
{
	class MappingRuntimeData : ISdoRunner
	{
		public IMapInPlace InputSmip
		{
			get;
			set;
		}
		public IMapInPlace OutputSmip
		{
			get;
			set;
		}
		public MappedInputSchema InputSchema
		{
			get;
			set;
		}
		public RecordSpec OutputSchema
		{
			get;
			set;
		}
		public IReadOnlyList<SchemaIndexPair> Renames
		{
			get;
			set;
		}
		public ISdoRunner InnerRunner
		{
			get;
			set;
		}
		public ISdoRunnerThread CreateRunnerThread()
		{
			return new ThreadRunner(this);
		}
		public void Dispose()
		{
			InnerRunner.Dispose();
		}

		internal class ThreadRunner : ISdoRunnerThread
		{
			internal readonly MappingRuntimeData _parent;
			private readonly ISdoRunnerThread _innerRunnerThread;
			internal ThreadRunner(MappingRuntimeData parent)
			{
				_parent = parent;
				// One inner thread is created for each runner thread and is disposed with it.
				_innerRunnerThread = _parent.InnerRunner.CreateRunnerThread();
			}
			public ISdoRunner Parent
			{
				get { return _parent; }
			}

			public void Execute(DataRecord input, DataRecord output, ICurrentProcessingContext context)
			{
				// The input map runs on the raw record before it is pinned and resolved, and the
				// output schema is forced before the inner runner writes.
				_parent.InputSmip.ProcessData(input.Root);
				using (var pinnedInput = input.Pin())
				{
					var innerInput = _parent.InputSchema.ResolveInnerInput(pinnedInput);
					output.ForceSetSchema(_parent.OutputSchema);
					_innerRunnerThread.Execute(innerInput, output, context);
				}
				// After the inner run, each rename copies its source slot to its target slot, and
				// then the output map runs.
				foreach (var rename in _parent.Renames)
				{
					output[rename.TargetIndex] = output[rename.SourceIndex];
				}
				_parent.OutputSmip.ProcessData(output.Root);
			}

			public void GatherStatePostExec()
			{
				_innerRunnerThread.GatherStatePostExec();
			}
			public void Dispose()
			{
				_innerRunnerThread.Dispose();
			}
		}
	}
}
