/*
 * Extension methods that turn three kinds of aggregate metadata into SdoNodeDescription nodes.
 * Each node gets a name, input paths, output paths and a group name, built in the data space of
 * its source.
 */
namespace RentaRel.archITekt.Sdo.Core.Analysis
{
    using System.Collections.Generic;
    using System.Linq;
    using Sdo.Api.Aggregates;
    using DecisionTable;
    using Dependencies;
    using BaseLib;

    public static class SubMapConverters
    {
        /// <summary>
        /// The name and the single output are the same full path, built from the item name under
        /// the description's output path. Inputs pass through NonDefault and are then resolved
        /// against that same output path. The group name is derived from the description's file
        /// path.
        /// </summary>
        public static SdoNodeDescription ToNodeDescription(this AggregateAnalysisData item, SdoDescription description)
        {
            return new SdoNodeDescription(description.DataSpace)
                   {
                       Name = AggregatePath.GetFullPath(item.Name, description.OutputPath.ToString()),
                       Input = item.Input.NonDefault().Select(i => AggregatePath.GetFullPath(i, description.OutputPath.ToString())).ToList(),
                       GroupName = AggregatePath.GetGroupName(description.FullFilePath),
                       Output = new[] { AggregatePath.GetFullPath(item.Name, description.OutputPath.ToString()) },
                   };
        }

        /// <summary>
        /// The name and inputs reuse full paths the data already holds. Each output is resolved
        /// under the description's output path, so a node can list several outputs.
        /// </summary>
        public static SdoNodeDescription ToNodeDescription(this IAggregateData item, SdoDescription description)
        {
            return new SdoNodeDescription(description.DataSpace)
            {
                Name = item.GlobalUniqueId.FullPath,
                Input = item.Dependencies.Select(i => i.FullPath).ToList(),
                GroupName = AggregatePath.GetGroupName(description.FullFilePath),
                Output = item.Outputs.Select(i => AggregatePath.GetFullPath(i.Name, description.OutputPath.ToString())).ToList(),
            };
        }

        /// <summary>
        /// Inputs resolve against InputDataPath, not OutputPath. A simple aggregate has one output
        /// equal to its name path; otherwise AbsoluteOutputPaths is used as given. The cast gives
        /// both branches of the conditional a common type.
        /// </summary>
        public static SdoNodeDescription NodeDescriptionFromAggregate(this AggregateDescription aggregate)
        {
            return new SdoNodeDescription(aggregate.DataSpace)
                   {
                       Name = AggregatePath.GetFullPath(aggregate.Name, aggregate.OutputPath),
                       Input = aggregate.Dependencies.Select(i => AggregatePath.GetFullPath(i, aggregate.InputDataPath)).ToList(),
                       Output = aggregate.IsSimple ? (IReadOnlyCollection<string>) new[]{AggregatePath.GetFullPath(aggregate.Name, aggregate.OutputPath)} : aggregate.AbsoluteOutputPaths.ToList(),
                       GroupName = aggregate.GroupName
                   };
        }
    }
}
