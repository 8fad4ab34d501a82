/*
 * Builds dependency-graph nodes from aggregate descriptions in two ways: by following the
 * aggregates each description lists as dependants, or by relating output paths to dependency
 * paths. The dependant-based graph is also used to pick out the descriptions that sit on cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Analysis;

namespace RentaRel.archITekt.Sdo.Core.AggregateGroups
{
    public static class AggregateDescriptionAnalysis
    {
        public static IEnumerable<INode<AggregateDescription>> ToNodesByDependantNodes(this IEnumerable<AggregateDescription> descriptions, Func<AggregateDescription, bool> filter = null)
        {
            // Nodes are keyed by the string form of GlobalUniqueId, and the optional filter, null
            // by default, is passed through unchanged.
            return NodeExtractor.FromChildRelation( descriptions, i => i.GlobalUniqueId.ToString(), i => i.DependantAggregates, filter);
        }

        public static IEnumerable<INode<AggregateDescription>> ToNodesFromParentRelation(this IEnumerable<AggregateDescription> descriptions)
        {
            // The input is turned into a list first, so the caller's sequence is enumerated once
            // here, and each dependency takes part only through its FullPath.
            return NodeExtractor.FromParentRelationWithManyOutputs(descriptions.ToList(), 
                i => i.GlobalUniqueId.ToString(), 
                i => i.AbsoluteOutputPaths, 
                i => i.Dependencies.Select(j=>j.FullPath));
        }

        public static IEnumerable<AggregateDescription> FindCycledDependantNodes(this IEnumerable<AggregateDescription> descriptions)
        {
            // Uses the unfiltered dependant-based graph and maps the cycled nodes back to their
            // descriptions.
            return descriptions.ToNodesByDependantNodes().FindCycledNodes().Unwrap();
        }
    }
}
