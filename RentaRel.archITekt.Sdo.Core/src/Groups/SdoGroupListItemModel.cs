/*
 * A bindable row model for one entry of a group list. Each writable property keeps a backing
 * field, returns early when the new value equals the old one, and otherwise raises
 * PropertyChanged. The computed properties IsGroupPart, Status, MessagesString and UserTagsStrings
 * have no field of their own, so the setters they read from also announce them by name. The Width,
 * Display and Hidden attributes carry per-column layout data, header resource keys and column
 * order. Group membership is kept as two flags, and only a real change of the explicit flag also
 * raises ExplicitGroupPartChanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.Definition;
using RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;
using RentaRel.archITekt.Sdo.Core.Attributes;

namespace RentaRel.archITekt.Sdo.Core.Groups;

public class SdoGroupListItemModel : IListBasedItem, IAggregateHolder, INotifyPropertyChanged
{
    /// <summary>
    /// Membership is split into an implicit and an explicit flag, and IsGroupPart combines the two.
    /// </summary>
    private bool _implicitGroupPart;
    private bool _explicitGroupPart;
    private int? _topologicalOrder;
    private bool _indirectDependency;
    private SdoType? _type;
    private string _calculation;
    private string _name;
    private string _path;
    private string _preview;
    private string _dependenciesInput;
    private string _dependenciesCalculations;
    private ValidationMessageCollection _messages;
    private string _recordPath;
    private UserTagCollection _userTags;
    private string _description;
    private AggregateDescription _aggregate;

    /// <summary>
    /// True when either flag is set. For example, implicit false and explicit true gives true.
    /// Because it is computed, both flag setters raise its notification.
    /// </summary>
    [Width(0d, LengthUnitType.SizeToHeader)]
    [Display(Name = "SdoGroupFieldIsGroupPart", Order = 1, ResourceType = typeof(Lang))]
    public bool IsGroupPart => ImplicitGroupPart || ExplicitGroupPart;

    public bool ImplicitGroupPart
    {
        get => _implicitGroupPart;
        set
        {
            // Assigning the value the field already holds raises no events. For example, setting
            // true when the flag is already true raises nothing.
            if (_implicitGroupPart == value) return;
            _implicitGroupPart = value;
            OnPropertyChanged(nameof(IsGroupPart));
            OnPropertyChanged(nameof(ImplicitGroupPart));
        }
    }

    public bool ExplicitGroupPart
    {
        get => _explicitGroupPart;
        set
        {
            if (_explicitGroupPart == value) return;
            _explicitGroupPart = value;
            OnPropertyChanged(nameof(IsGroupPart));
            // The field is assigned before this call, so handlers of ExplicitGroupPartChanged
            // already read the new value, while the ExplicitGroupPart notification itself comes
            // after them.
            OnExplicitGroupPartChanged();
            OnPropertyChanged(nameof(ExplicitGroupPart));
        }
    }
    /// <summary>
    /// Raised only from the ExplicitGroupPart setter, and only on an actual change. Changes to
    /// ImplicitGroupPart never raise it, even though they can change IsGroupPart.
    /// </summary>
    public event EventHandler<EventArgs> ExplicitGroupPartChanged;
    private void OnExplicitGroupPartChanged()
    {
        ExplicitGroupPartChanged?.Invoke(this, EventArgs.Empty);
    }

    [Width(0d, LengthUnitType.SizeToCells)]
    [Display(Name = "SdoGroupFieldTopologicalOrder", Order = 2, ResourceType = typeof(Lang))]
    public int? TopologicalOrder
    {
        get => _topologicalOrder;
        set
        {
            // Nullable.Equals treats two nulls as equal and null against a value as unequal. So
            // going from 3 to null notifies, but null to null does not.
            if (Nullable.Equals(_topologicalOrder, value)) return;
            _topologicalOrder = value;
            OnPropertyChanged(nameof(TopologicalOrder));
        }
    }

    [Width(0d, LengthUnitType.SizeToCells)]
    [Display(Name = "SdoGroupFieldIndirectDependency", Order = 3, ResourceType = typeof(Lang))]
    public bool IndirectDependency
    {
        get => _indirectDependency;
        set
        {
            if (_indirectDependency == value) return;
            _indirectDependency = value;
            OnPropertyChanged(nameof(IndirectDependency));
        }
    }

    [Width(45d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldType", Order = 4, ResourceType = typeof(Lang))]
    public SdoType? Type
    {
        get => _type;
        set
        {
            if (Nullable.Equals(_type, value)) return;
            _type = value;
            OnPropertyChanged(nameof(Type));
        }
    }

    [Width(45d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldCalculation", Order = 5, ResourceType = typeof(Lang))]
    public string Calculation
    {
        get => _calculation;
        set
        {
            // Ordinal comparison is case-sensitive, so "a" to "A" counts as a change and notifies.
            // Two nulls compare equal.
            if (string.Equals(_calculation, value, StringComparison.Ordinal)) return;
            _calculation = value;
            OnPropertyChanged(nameof(Calculation));
        }
    }

    [Width(150d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldName", Order = 6, ResourceType = typeof(Lang))]
    public string Name
    {
        get => _name;
        set
        {
            if (string.Equals(_name, value, StringComparison.Ordinal)) return;
            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    [Width(100d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldPath", Order = 7, ResourceType = typeof(Lang))]
    public string Path
    {
        get => _path;
        set
        {
            if (string.Equals(_path, value, StringComparison.Ordinal)) return;
            _path = value;
            OnPropertyChanged(nameof(Path));
        }
    }

    [Width(150d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldPreview", Order = 8, ResourceType = typeof(Lang))]
    public string Preview
    {
        get => _preview;
        set
        {
            if (string.Equals(_preview, value, StringComparison.Ordinal)) return;
            _preview = value;
            OnPropertyChanged(nameof(Preview));
        }
    }

    [Hidden]
    [Width(0d, LengthUnitType.SizeToHeader)]
    [Display(Name = "SdoGroupFieldDependenciesInput", Order = 9, ResourceType = typeof(Lang))]
    public string DependenciesInput
    {
        get => _dependenciesInput;
        set
        {
            if (string.Equals(_dependenciesInput, value, StringComparison.Ordinal)) return;
            _dependenciesInput = value;
            OnPropertyChanged(nameof(DependenciesInput));
        }
    }

    [Hidden]
    [Width(0d, LengthUnitType.SizeToHeader)]
    [Display(Name = "SdoGroupFieldDependenciesCalculations", Order = 10, ResourceType = typeof(Lang))]
    public string DependenciesCalculations
    {
        get => _dependenciesCalculations;
        set
        {
            if (string.Equals(_dependenciesCalculations, value, StringComparison.Ordinal)) return;
            _dependenciesCalculations = value;
            OnPropertyChanged(nameof(DependenciesCalculations));
        }
    }

    public ValidationMessageCollection Messages
    {
        get => _messages;
        set
        {
            // The static Equals counts two nulls as equal and otherwise uses the collection's
            // Equals. Edits made inside the current collection pass through no setter, so they
            // raise nothing here.
            if (Equals(_messages, value)) return;
            _messages = value;
            // Status and MessagesString are derived from Messages, so both are announced before
            // Messages itself.
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(MessagesString));
            OnPropertyChanged(nameof(Messages));
        }
    }

    /// <summary>
    /// Null when there is no message collection. Otherwise it is the collection's MaxStatus.
    /// </summary>
    [Width(45d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldStatus", Order = 11, ResourceType = typeof(Lang))]
    public ValidationStatus? Status => Messages?.MaxStatus;

    [Width(0d, LengthUnitType.SizeToHeader)]
    [Display(Name = "SdoGroupFieldMessagesString", Order = 12, ResourceType = typeof(Lang))]
    public string MessagesString => Messages?.ToString();

    [Hidden]
    [Width(50d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldRecordPath", Order = 13, ResourceType = typeof(Lang))]
    public string RecordPath
    {
        get => _recordPath;
        set
        {
            if (string.Equals(_recordPath, value, StringComparison.Ordinal)) return;
            _recordPath = value;
            OnPropertyChanged(nameof(RecordPath));
        }
    }

    public UserTagCollection UserTags
    {
        get => _userTags;
        set
        {
            // Same rule as Messages: a new collection object notifies, but changes inside the
            // existing one do not.
            if (Equals(_userTags, value)) return;
            _userTags = value;
            // UserTagsStrings reads from UserTags, so it is announced along with it.
            OnPropertyChanged(nameof(UserTagsStrings));
            OnPropertyChanged(nameof(UserTags));
        }
    }

    /// <summary>
    /// Null when UserTags is null. Otherwise it is the collection's TagsString.
    /// </summary>
    [Width(0d, LengthUnitType.SizeToHeader)]
    [Display(Name = "SdoGroupFieldUserTagsStrings", Order = 14, ResourceType = typeof(Lang))]
    public string UserTagsStrings => UserTags?.TagsString;

    [Hidden]
    [Width(150d, LengthUnitType.Pixel)]
    [Display(Name = "SdoGroupFieldDescription", Order = 15, ResourceType = typeof(Lang))]
    public string Description
    {
        get => _description;
        set
        {
            if (string.Equals(_description, value, StringComparison.Ordinal)) return;
            _description = value;
            OnPropertyChanged(nameof(Description));
        }
    }

    public AggregateDescription Aggregate
    {
        get => _aggregate;
        set
        {
            // Equal descriptions, as judged by static Equals, skip the notification. Two nulls are
            // equal.
            if (Equals(_aggregate, value)) return;
            _aggregate = value;
            OnPropertyChanged(nameof(Aggregate));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the event synchronously with the given name, so every handler runs before the calling
    /// setter returns.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
