/*
 * Operators for filter conditions: ordering comparisons, equality, text matching, containment, and
 * tests for null or empty values.
 */
namespace RentaRel.archITekt.Sdo.Core.AggregateList.Definition;

public enum FilterOperator
{
  IsLessThan,
  IsLessThanOrEqualTo,
  IsEqualTo,
  IsNotEqualTo,
  IsGreaterThanOrEqualTo,
  IsGreaterThan,
  StartsWith,
  EndsWith,
  Contains,
  DoesNotContain,
  IsContainedIn,
  IsNotContainedIn,
  IsNull,
  IsNotNull,
  IsEmpty,
  IsNotEmpty
}
