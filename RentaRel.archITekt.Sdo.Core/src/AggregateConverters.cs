/*
 * Turns a parsed aggregate into an AggregateDescription owned by the given definition, resolving
 * its name and output list; the dependant list starts empty, to be filled by other code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.Framework.Serialization;

namespace RentaRel.archITekt.Sdo.Core
{
	internal static class AggregateConverters
	{
		public static AggregateDescription ToAggregateDescription(this Aggregate item,
			string type,
			SdoAggregateDefinition owner,
			string preview = null)
		{
			// An unnamed aggregate takes the local name derived from the owner's file name, and
			// that name also names its default output.
			var name = item.Name ?? SdoDescriptionExtensions.LocalNameFromFile(owner.FileName);


			// Zero outputs yield one output built from the aggregate's own name and type; a single
			// output may omit its name but must then keep the top-level type; two or more outputs
			// must each be named, or ToAggregateOutput throws.
			IReadOnlyList<AggregateOutputDescription> BuildOutputs()
			{
				var outputs = item.Outputs;
				if(outputs.Count == 0)
					return new[] { new AggregateOutputDescription(name, item.Type) };

				if (outputs.Count == 1)
				{
					if (outputs[0].Name == null && outputs[0].Type != item.Type)
						throw new InvalidOperationException("Aggregate output type is different than top level type.");

					return new[] {new AggregateOutputDescription(outputs[0].Name ?? name,
						outputs[0].Type)};
				}

				return item.Outputs.Select(i => i.ToAggregateOutput()).ToList();
			}

			return new AggregateDescription(
				name,
				owner,
				AggregateClass.Aggregate)
			{
				AggregateType = type,
				Dependencies = item.Input.ToList(),
				Outputs = BuildOutputs(),
				Preview = preview,
				DependantAggregates = Array.Empty<AggregateDescription>(),
				Hash = item.Hash,
				Description = item.Description
			};
		}


		public static AggregateOutputDescription ToAggregateOutput(this AggregateOutput item)
			=> new(item.Name ?? throw new InvalidOperationException("Aggregate output must have a name."),
				item.Type)
			{
				Description = item.Description
			};
	}
}
