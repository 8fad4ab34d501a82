/*
 * Compares two aggregate data items, either as a yes/no check or as a lazy list of localized
 * messages that fill the %name%, %expected% and %actual% placeholders.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core
{
	public static class AggregateDataExtensions
	{
		/// <summary>
		/// Outputs and dependencies are sorted before comparing, so their order doesn't matter but
		/// repeated entries do; output names and types are checked as two parallel sequences, each
		/// sorted by name.
		/// </summary>
		public static bool IsSameAs(this IAggregateData source, IAggregateData other)
		{
			if (source.GlobalUniqueId == other.GlobalUniqueId
				&& source.Outputs.OrderBy(i => i.Name).Select(i => i.OutputDataType)
					.SequenceEqual(other.Outputs.OrderBy(i => i.Name).Select(i => i.OutputDataType))
				&& source.Outputs.OrderBy(i => i.Name).Select(i => i.Name)
					.SequenceEqual(other.Outputs.OrderBy(i => i.Name).Select(i => i.Name))
				&& source.OutputPath == other.OutputPath
				&& source.Dependencies.OrderBy(x => x).SequenceEqual(other.Dependencies.OrderBy(x => x)))
				return true;

			return false;
		}

		/// <summary>
		/// Runs lazily, so nothing happens until the result is enumerated, including the
		/// duplicate-name exception from ToDictionary. Example: candidate outputs a:int and
		/// b:string against source outputs a:long and c yield missing c, then excess b, then a type
		/// mismatch on a.
		/// </summary>
		public static IEnumerable<string> DescribeDifferences(this IAggregateData candidate, IAggregateData source)
		{
			var actualOutputs = candidate.Outputs
				.ToDictionary(i => i.Name)
				.AsReadonly();

			var expectedOutputs = source.Outputs
				.ToDictionary(i => i.Name)
				.AsReadonly();

			if (candidate.OutputPath != source.OutputPath)
				yield return
					Lang.AggregateDiffNameMismatch
						.Replace("%expected%", source.OutputPath.ToString())
						.Replace("%actual%", candidate.OutputPath.ToString());

			foreach (var o in source.Outputs.Where(i => !actualOutputs.ContainsKey(i.Name)))
				yield return Lang.AggregateDiffMissingOutput
					.Replace("%name%", o.Name);

			foreach (var o in candidate.Outputs.Where(i => !expectedOutputs.ContainsKey(i.Name)))
				yield return Lang.AggregateDiffExcessOutput
					.Replace("%name%", o.Name);

			// Only outputs present on both sides reach the type check, because missing and extra
			// outputs were already reported above.
			foreach (var (candidateOutput, expectedOutput) in candidate.Outputs.Select(i =>
					(candidateOutput: i, expectedOutput: expectedOutputs.GetIfPresent(i.Name)))
				.Where(i => i.expectedOutput != null
				            && i.candidateOutput.OutputDataType != i.expectedOutput.OutputDataType))
				yield return Lang.AggregateDiffOutputTypeMismatch.Replace("%name%", candidateOutput.Name)
					.Replace("%expected%", expectedOutput.OutputDataType.ToString())
					.Replace("%actual%", candidateOutput.OutputDataType.ToString());

			// Dependencies are matched as sets, so a dependency that repeats on one side is never
			// reported.
			var actualDependencies = candidate.Dependencies.ToHashSet();
			var expectedDependencies = source.Dependencies.ToHashSet();

			foreach (var o in source.Dependencies.Where(i => !actualDependencies.Contains(i)))
				yield return Lang.AggregateDiffMissingDependency
					.Replace("%name%", o.ToString());

			foreach (var o in candidate.Dependencies.Where(i => !expectedDependencies.Contains(i)))
				yield return Lang.AggregateDiffExcessiveDependency
					.Replace("%name%", o.ToString());
		}
	}
}
