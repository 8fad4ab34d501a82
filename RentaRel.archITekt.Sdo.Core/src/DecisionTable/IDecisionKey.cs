/*
 * Decision key that can be compared with any object through IsSameAs.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable;

public interface IDecisionKey
{
  bool IsSameAs(object other);
}
