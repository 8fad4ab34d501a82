/*
 * Wraps an IExternalSdoRunner as a core runner that is also its own single thread.
 * CreateRunnerThread returns this, so every thread shares one external runner, and Execute drops
 * the processing context.
 */
using System;
using RentaRel.archITekt.Sdo.Api.Runtime;
using VTS2.Base.Data;
using ISdoRunner = RentaRel.archITekt.Sdo.Core.ISdoRunner;

namespace RentaRel.archITekt.Sdo.Core.Transformations.External
{
	public class ExternalSdoRunnerAdapter : ISdoRunner, IDisposable, ISdoRunnerThread
	{
		private readonly IExternalSdoRunner _runner;

		public ExternalSdoRunnerAdapter(IExternalSdoRunner runner)
		{
			_runner = runner;
		}
		public void Execute(DataRecord input, DataRecord output, ICurrentProcessingContext context)
		{
			_runner.Execute(input, output);
		}

		public void Dispose()
		{
		}

		public void GatherStatePostExec()
		{
			_runner.GatherStatePostExec();
		}


		public ISdoRunnerThread CreateRunnerThread()
		{
			return this;
		}

		public ISdoRunner Parent => this;
	}
}
