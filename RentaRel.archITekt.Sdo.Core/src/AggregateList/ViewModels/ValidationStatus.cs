/*
 * Validation severity levels from Info to Error; IListBasedItem exposes a nullable one.
 */
namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;

public enum ValidationStatus
{
  Info,
  Warning,
  Error
}
