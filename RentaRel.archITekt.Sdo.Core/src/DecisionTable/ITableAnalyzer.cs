/*
 * Finds aggregates in a decision table, given a table analysis context and a data-space context.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable;

public interface ITableAnalyzer
{
  AggregateAnalysisResult FindAggregates(TableAnalysisContext context, DataSpaceContext space);
}
