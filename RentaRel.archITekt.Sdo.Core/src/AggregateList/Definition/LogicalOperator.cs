/*
 * Two logical connectives for combining conditions: And and Or.
 */
namespace RentaRel.archITekt.Sdo.Core.AggregateList.Definition;

public enum LogicalOperator
{
  And,
  Or
}
