/*
 * Decision key that pairs an object value with a string path.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable;

internal interface IPathKeyValue : IDecisionKey
{
  object Value { get; }

  string Path { get; }
}
