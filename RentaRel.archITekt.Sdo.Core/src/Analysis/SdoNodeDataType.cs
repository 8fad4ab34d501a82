/*
 * Kind of data an SDO node carries: an aggregate, a scalar or a record.
 */
namespace RentaRel.archITekt.Sdo.Core.Analysis;

public enum SdoNodeDataType
{
  Aggregate,
  Scalar,
  Record
}
