/*
 * Describes an editable entry of an aggregate list, with text fields for path, calculation and
 * dependencies, plus validation messages, user tags and the aggregate it belongs to.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.Definition;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;

public interface IListBasedItem
{
  string Path { get; set; }

  string Name { get; set; }

  SdoType? Type { get; set; }

  string Calculation { get; set; }

  string DependenciesInput { get; set; }

  string DependenciesCalculations { get; set; }

  ValidationMessageCollection Messages { get; set; }

  /// <summary>
  /// Status is the only member without a setter, so implementations compute it; it is nullable.
  /// </summary>
  ValidationStatus? Status { get; }

  string RecordPath { get; set; }

  UserTagCollection UserTags { get; set; }

  string Description { get; set; }

  string Preview { get; set; }

  AggregateDescription Aggregate { get; set; }
}
