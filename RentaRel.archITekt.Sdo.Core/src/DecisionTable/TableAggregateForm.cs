/*
 * How an aggregate is taken from a table: as a template instance, as the whole table, or by name.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable;

public enum TableAggregateForm
{
  TemplateInstance,
  WholeTable,
  Named
}
