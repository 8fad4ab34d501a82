/*
 * Adapts an IExternalSdoRunnerFactory to ISdoRtFactory by wrapping core schemas in SdoSchemaRecord
 * before each call and wrapping each created runner in ExternalSdoRunnerAdapter.
 */
using System;
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;

namespace RentaRel.archITekt.Sdo.Core.Transformations.External
{
	public class ExternalSdoRunnerFactory : ISdoRtFactory
	{
		private readonly IExternalSdoRunnerFactory _factory;

		public Type ComponentType => _factory.ComponentType;

		/// <summary>
		/// Always true; it is fixed here and not taken from the wrapped factory.
		/// </summary>
		public bool HandlesMultiRecords { get; } = true;

		public ExternalSdoRunnerFactory(IExternalSdoRunnerFactory factory)
		{
			_factory = factory;
		}

		public InfoData<IEnumerable<IAggregateData>> LoadValid(object dto, ISdoMetaContext meta, ILoadContext context)
		{
			return _factory.LoadValid(dto, meta, new SdoSchemaRecord(context.Schema), context.FileName);
		}

		public ISdoRunner CreateRunner(SdoRunnerContext runnerContext)
		{
			// Input and output schemas are wrapped separately, while the DTO and general
			// definition pass through unchanged.
			var context = new RunnerCreateContext(
				runnerContext.Dto,
				new SdoSchemaRecord(runnerContext.InputSchema),
				new SdoSchemaRecord(runnerContext.OutputSchema),
                runnerContext.SdoGeneralDefinition
				);

			return new ExternalSdoRunnerAdapter(_factory.CreateRunner(context));
		}
	}
}
