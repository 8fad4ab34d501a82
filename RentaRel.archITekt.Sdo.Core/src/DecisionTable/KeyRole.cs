/*
 * Role of a decision table key; it mirrors KeyDirection member by member.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable;

public enum KeyRole
{
  Input,
  Output,
  Template,
  Ignored
}
