/*
 * Default and minimum sizes for decision table cells and headers; the minimums are smaller than
 * the defaults, for example a width of 100 against 200.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable;

internal static class TableDefaults
{
  public const double CellWidth = 200;
  public const double CellHeight = 50;
  public const double MinCellWidth = 100;
  public const double MinCellHeight = 47;
  public const double HeaderHeight = 40;
  public const double VerticalHeaderWidth = 150;
  public const double HorizontalHeaderWidth = 150;
}
