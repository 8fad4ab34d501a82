/*
 * Ways a length can be given: automatic, in pixels, sized to the cells or the header, or star.
 */
namespace RentaRel.archITekt.Sdo.Core.AggregateList.Definition;

public enum LengthUnitType
{
  Auto,
  Pixel,
  SizeToCells,
  SizeToHeader,
  Star
}
