/*
 * Describes one row of an aggregate list for a data space: stored values plus read-only text and
 * summary columns computed from them. Each Width attribute sets a column's width, each Display
 * attribute sets its header resource and position, and Hidden marks columns that start out hidden.
 * Messages, UsedInTrains, SimilarAggregates and UserTags are the raw inputs, and Status,
 * UsedInTrainsString, MaxSimilarity, MessagesString and UserTagsStrings are derived from them on
 * each read. The PropertyChanged weaver adds change notification, so assigning an input can
 * refresh the columns that read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using PropertyChanged;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.Definition;
using RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;
using RentaRel.archITekt.Sdo.Core.Attributes;

namespace RentaRel.archITekt.Sdo.Core.DataSpaceEditor
{
  [AddINotifyPropertyChangedInterface]
  public class DataSpaceAggregateItem : IListBasedItem, IAggregateHolder
  {
    /// <summary>
    /// Starts as an empty array, so UsedInTrainsString gives "" until trains are assigned.
    /// </summary>
    private IReadOnlyCollection<string> myUsedInTrains = Array.Empty<string>();

    [Width(100.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldPath), Order = 1, ResourceType = typeof(Lang))]
    public string Path { get; set; }

    [Width(150.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldName), Order = 2, ResourceType = typeof(Lang))]
    public string Name { get; set; }

    [Width(45.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldType), Order = 3, ResourceType = typeof(Lang))]
    public SdoType? Type { get; set; }

    [Width(45.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldCalculation), Order = 4, ResourceType = typeof(Lang))]
    public string Calculation { get; set; }

    /// <summary>
    /// SizeToHeader with width 0 sizes the column to its header; the number itself is not used as a
    /// width.
    /// </summary>
    [Hidden]
    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldDependenciesInput), Order = 6, ResourceType = typeof(Lang))]
    public string DependenciesInput { get; set; }

    [Hidden]
    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldDependenciesCalculations), Order = 7, ResourceType = typeof(Lang))]
    public string DependenciesCalculations { get; set; }

    [Hidden]
    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldStorageGroup), Order = 8, ResourceType = typeof(Lang))]
    public string StorageGroup { get; set; }

    [Hidden]
    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldCalculationGroup), Order = 9, ResourceType = typeof(Lang))]
    public string CalculationGroup { get; set; }

    /// <summary>
    /// Auto with 1.0 lets the column size itself automatically.
    /// </summary>
    [Hidden]
    [Width(1.0, LengthUnitType.Auto)]
    [Display(Name = nameof(Lang.DataSpaceFieldIsPublic), Order = 10, ResourceType = typeof(Lang))]
    public bool IsPublic { get; set; }

    /// <summary>
    /// Holds validation results for this row; the Status and MessagesString columns read it, and
    /// both are null while it is null.
    /// </summary>
    public ValidationMessageCollection Messages { get; set; }

    /// <summary>
    /// Written through an explicit backing field so the empty default applies when nothing has been
    /// assigned yet.
    /// </summary>
    public IReadOnlyCollection<string> UsedInTrains
    {
      get => myUsedInTrains;
      set => myUsedInTrains = value;
    }

    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldUsedInTrainsString), Order = 11, ResourceType = typeof(Lang))]
    public string UsedInTrainsString => string.Join(", ", UsedInTrains);

    /// <summary>
    /// Null means no similarity search has filled this row yet; DataSpaceContentModel assigns it,
    /// leaving out the row's own aggregate.
    /// </summary>
    public IReadOnlyList<AggregateSimilarityEntry> SimilarAggregates { get; set; }

    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldMaxSimilarity), Order = 12, ResourceType = typeof(Lang))]
    public SimilarityLevel? MaxSimilarity
    {
      get
      {
        // The check is true both for a null list and for an empty one, so either gives a null
        // column value.
        if(!(SimilarAggregates?.Count>0))
          return null;
        // Sorts entries by Similarity, highest first, and takes the first one, which gives the
        // highest level found.
        return SimilarAggregates.OrderByDescending(i=>i.Similarity).Select(i=>i.Similarity).First();
      }
    }

    [Width(45.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldStatus), Order = 13, ResourceType = typeof(Lang))]
    public ValidationStatus? Status => Messages?.MaxStatus;

    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldMessagesString), Order = 14, ResourceType = typeof(Lang))]
    public string MessagesString => Messages?.ToString();

    [Width(50.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldRecordPath), Order = 15, ResourceType = typeof(Lang))]
    public string RecordPath { get; set; }

    /// <summary>
    /// Source of the tag column; that column is null when no collection is assigned.
    /// </summary>
    public UserTagCollection UserTags { get; set; }

    [Width(0.0, LengthUnitType.SizeToHeader)]
    [Display(Name = nameof(Lang.DataSpaceFieldUserTagsStrings), Order = 16, ResourceType = typeof(Lang))]
    public string UserTagsStrings => UserTags?.TagsString;

    [Width(150.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldDescription), Order = 17, ResourceType = typeof(Lang))]
    public string Description { get; set; }

    [Width(150.0, LengthUnitType.Pixel)]
    [Display(Name = nameof(Lang.DataSpaceFieldPreview), Order = 18, ResourceType = typeof(Lang))]
    public string Preview { get; set; }

    /// <summary>
    /// The aggregate this row was built from; the similarity search reads it from each row.
    /// </summary>
    public AggregateDescription Aggregate { get; set; }
  }
}
