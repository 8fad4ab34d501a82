/*
 * Time granularity for quantizing: day, week or month.
 */
namespace RentaRel.archITekt.Sdo.Core.Trains;

public enum QuantizationDegree
{
  Day,
  Week,
  Month
}
