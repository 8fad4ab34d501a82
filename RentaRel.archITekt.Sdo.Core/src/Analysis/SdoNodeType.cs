/*
 * Whether an SDO node is a computation or a data reference.
 */
namespace RentaRel.archITekt.Sdo.Core.Analysis;

public enum SdoNodeType
{
  Computation,
  DataReference
}
