/*
 * Storage kinds for SDO values: five Vts2 scalar kinds plus Record.
 */
namespace RentaRel.archITekt.Sdo.Core.AggregateList.Data;

public enum SdoTypeProxy
{
  Vts2String,
  Vts2Decimal,
  Vts2Boolean,
  Vts2DateTime,
  Vts2Long,
  Record
}
