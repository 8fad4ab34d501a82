/*
 * Process-wide holder for the SDO runtime builder and the aggregate description source. Setup may
 * run only once, and both accessors throw InvalidOperationException until it has run.
 */
using System;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Blocks
{
	public static class VtsBlockRuntimeDependencies
	{
		private static SdoRuntimeBuilder _sdoRuntimeBuilder;
		private static IAggregateDescriptionSource _aggregateDescriptionSource;
		private static bool _initialized;

		public static void Setup(SdoRuntimeBuilder runtime, IAggregateDescriptionSource aggregateDescriptionSource)
		{
			if (_initialized)
				throw new InvalidOperationException("The SDO engine was already initialized.");
			_initialized = true;
			_sdoRuntimeBuilder = runtime ?? throw new ArgumentNullException(nameof(runtime));
			// This argument is not null-checked, so AggregateDescriptionSource may return null.
			_aggregateDescriptionSource = aggregateDescriptionSource;
		}

		public static SdoRuntimeBuilder SdoRuntimeBuilder => WithCheck(() => _sdoRuntimeBuilder);

		public static IAggregateDescriptionSource AggregateDescriptionSource => WithCheck(() => _aggregateDescriptionSource);
		/// <summary>
		/// The field is read through the selector, so the initialization check runs before every
		/// access.
		/// </summary>
		private static T WithCheck<T>(Func<T> selector)
		{
			if (!_initialized)
				throw new InvalidOperationException("The SDO engine was not initialized.");
			return selector();
		}
	}
}
