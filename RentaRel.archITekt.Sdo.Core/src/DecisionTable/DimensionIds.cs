/*
 * Integer ids of the decision table dimensions: 0 for top, 1 for left.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable;

internal static class DimensionIds
{
  public const int Top = 0;
  public const int Left = 1;
}
