/*
 * Turns a set of aggregate descriptions into an ExecutionPlan, or returns null with a localized
 * error message. The root overload flattens the tree and passes the result to the list overload.
 * The list overload builds dependency nodes from parent relations and rejects the set if any
 * aggregate has the Empty class or if any cycle exists. Otherwise it groups the nodes in layers
 * and splits each layer into steps, one per distinct File value.
 */
namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    using System.Collections.Generic;
    using System.Linq;
    using Api.Aggregates;
    using RentaRel.archITekt.Core.DependencyAnalysis;
    using RentaRel.archITekt.Sdo.Core.Analysis;
    using RentaRel.archITekt.Sdo.Core.AggregateGroups;

    public static class AggregateExecutionAnalyzer
    {
        public static ExecutionPlan ExecutionPlanOrNull(AggregateDescription rootAggregate, out string error)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return ExecutionPlanOrNull(rootAggregate.Flatten(), out error);
        }

        public static ExecutionPlan ExecutionPlanOrNull(IEnumerable<AggregateDescription> flatAggregates, out string error)
        {
            // The error is cleared first, so a non-null plan always comes with a null error.
            error = null;
            // The nodes are put in a list once because the Empty check, the cycle search and the
            // layering each enumerate them.
            List<INode<AggregateDescription>> nodes = AggregateDescriptionAnalysis.ToNodesFromParentRelation(flatAggregates)
                                                                                   .ToList();

            // An aggregate with the Empty class stands for one that was not found, so its presence fails the plan.
            if (nodes.Any(i => i.Value.Class == AggregateClass.Empty))
            {
                error = Lang.GroupAnalysisAggregateMissing;
                return null;
            }

            // Cycles are rejected before GroupInLayers is called, so layering only ever sees a
            // node set without cycles.
            if (nodes.FindCycledNodes().Any())
            {
                error = Lang.GroupAnalysisCyclicDependency;
                return null;
            }

            return new ExecutionPlan(nodes.GroupInLayers().Select(i => BuildLayer(i.Nodes.Unwrap())));
        }

        /// <summary>
        /// Aggregates in one layer that share a File become one step, with that File as the step's
        /// Sdo. For example, A and B with file F1 and C with F2 give two steps: F1 with [A, B] and
        /// F2 with [C].
        /// </summary>
        private static ExecutionPlanLayer BuildLayer(IEnumerable<AggregateDescription> nodeLayer)
        {
            return new ExecutionPlanLayer
            {
                ParallelSteps = nodeLayer.GroupBy(i => i.File)
                                         .Select(i => new ExecutionPlanStep
                                         {
                                             Sdo = i.Key,
                                             Aggregates = i.ToList()
                                         })
                                         .ToList()
            };
        }
    }
}
