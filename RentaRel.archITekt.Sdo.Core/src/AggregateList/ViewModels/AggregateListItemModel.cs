/*
 * Row view model for the aggregate list: one bindable property per column plus the
 * AggregateDescription the row stands for. Each setter stores the value and raises PropertyChanged
 * only when the value differs, comparing strings ordinally and other types with Equals. Status,
 * MessagesString and UserTagsStrings have no storage of their own; they are computed from Messages
 * and UserTags on each read, so those two setters announce the derived names too. DataAnnotations
 * Display attributes give each column a Lang resource key and a position, while Width and Hidden
 * come from the project's own attribute types.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.Definition;
using RentaRel.archITekt.Sdo.Core.Attributes;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    /// <summary>
    /// Satisfies IAggregateHolder through Aggregate, which AggregateHolderExtensions and the list
    /// base class use to find a row by GlobalUniqueId; nothing in this class fills the column
    /// fields from Aggregate.
    /// </summary>
    public class AggregateListItemModel : IAggregateHolder, IListBasedItem, INotifyPropertyChanged
    {
        #region fields

        private string _path;
        private string _name;
        private SdoType? _type;
        private string _calculation;
        private string _dataSpace;
        private string _dependenciesInput;
        private string _dependenciesCalculations;
        private string _storageGroup;
        private string _calculationGroup;
        private bool _isPublic;
        /// <summary>
        /// Backing for Messages; Status and MessagesString are computed from it rather than stored.
        /// </summary>
        private ValidationMessageCollection _messages;
        private string _recordPath;
        /// <summary>
        /// Backing for UserTags, the source of UserTagsStrings.
        /// </summary>
        private UserTagCollection _userTags;
        private string _description;
        private string _preview;
        /// <summary>
        /// Independent of the column fields above: setting it changes no other property and raises
        /// only the Aggregate notification.
        /// </summary>
        private AggregateDescription _aggregate;

        #endregion

        #region public properties

        /// <summary>
        /// Display Name is a key looked up on the Lang resource type, not literal header text;
        /// Order values run 1 to 16 across the columns here, and Messages, UserTags and Aggregate
        /// carry no Display attribute.
        /// </summary>
        [Width(100.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldPath), Order = 1, ResourceType = typeof(Lang))]
        public string Path
        {
            get => _path;
            set
            {
                // Ordinal comparison treats "abc" and "ABC" as different, so that edit raises
                // PropertyChanged; two nulls or identical text return early with no event.
                if (string.Equals(_path, value, StringComparison.Ordinal)) return;
                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        [Width(150.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldName), Order = 2, ResourceType = typeof(Lang))]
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

        [Width(45.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldType), Order = 3, ResourceType = typeof(Lang))]
        public SdoType? Type
        {
            get => _type;
            set
            {
                // Equals boxes the nullable enum: null to null is no change, null to any value is
                // a change.
                if (Equals(_type, value)) return;
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        [Width(45.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldCalculation), Order = 4, ResourceType = typeof(Lang))]
        public string Calculation
        {
            get => _calculation;
            set
            {
                if (string.Equals(_calculation, value, StringComparison.Ordinal)) return;
                _calculation = value;
                OnPropertyChanged(nameof(Calculation));
            }
        }

        /// <summary>
        /// The columns marked Hidden take orders 5 to 10, between Calculation and Status.
        /// </summary>
        [Hidden]
        [Width(0.0, LengthUnitType.SizeToHeader)]
        [Display(Name = nameof(Lang.AggregateListFieldDataSpace), Order = 5, ResourceType = typeof(Lang))]
        public string DataSpace
        {
            get => _dataSpace;
            set
            {
                if (string.Equals(_dataSpace, value, StringComparison.Ordinal)) return;
                _dataSpace = value;
                OnPropertyChanged(nameof(DataSpace));
            }
        }

        [Hidden]
        [Width(0.0, LengthUnitType.SizeToHeader)]
        [Display(Name = nameof(Lang.AggregateListFieldDependenciesInput), Order = 6, ResourceType = typeof(Lang))]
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
        [Width(0.0, LengthUnitType.SizeToHeader)]
        [Display(Name = nameof(Lang.AggregateListFieldDependenciesCalculations), Order = 7, ResourceType = typeof(Lang))]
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

        [Hidden]
        [Width(0.0, LengthUnitType.SizeToHeader)]
        [Display(Name = nameof(Lang.AggregateListFieldStorageGroup), Order = 8, ResourceType = typeof(Lang))]
        public string StorageGroup
        {
            get => _storageGroup;
            set
            {
                if (string.Equals(_storageGroup, value, StringComparison.Ordinal)) return;
                _storageGroup = value;
                OnPropertyChanged(nameof(StorageGroup));
            }
        }

        [Hidden]
        [Width(0.0, LengthUnitType.SizeToHeader)]
        [Display(Name = nameof(Lang.AggregateListFieldCalculationGroup), Order = 9, ResourceType = typeof(Lang))]
        public string CalculationGroup
        {
            get => _calculationGroup;
            set
            {
                if (string.Equals(_calculationGroup, value, StringComparison.Ordinal)) return;
                _calculationGroup = value;
                OnPropertyChanged(nameof(CalculationGroup));
            }
        }

        /// <summary>
        /// IsPublic uses a 1.0 Auto width where the other hidden columns use 0.0 SizeToHeader.
        /// </summary>
        [Hidden]
        [Width(1.0, LengthUnitType.Auto)]
        [Display(Name = nameof(Lang.AggregateListFieldIsPublic), Order = 10, ResourceType = typeof(Lang))]
        public bool IsPublic
        {
            get => _isPublic;
            set
            {
                if (_isPublic == value) return;
                _isPublic = value;
                OnPropertyChanged(nameof(IsPublic));
            }
        }

        public ValidationMessageCollection Messages
        {
            get => _messages;
            set
            {
                // Only assigning another collection reaches this check; adding messages to the
                // current collection does not run this setter, so the three notifications below
                // are not raised then.
                if (Equals(_messages, value)) return;
                _messages = value;
                // Status and MessagesString read Messages, so replacing it must announce them as
                // well, or bound cells would keep showing values from the old collection.
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(MessagesString));
                OnPropertyChanged(nameof(Messages));
            }
        }

        [Width(45.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldStatus), Order = 11, ResourceType = typeof(Lang))]
        public ValidationStatus? Status => Messages?.MaxStatus;

        [Width(0.0, LengthUnitType.SizeToHeader)]
        [Display(Name = nameof(Lang.AggregateListFieldMessagesString), Order = 12, ResourceType = typeof(Lang))]
        public string MessagesString => Messages?.ToString();

        /// <summary>
        /// AggregateHolderExtensions.GetRecordPath reads the aggregate's OutputPath, while this
        /// property has its own field; the two are not linked inside this class.
        /// </summary>
        [Width(50.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldRecordPath), Order = 13, ResourceType = typeof(Lang))]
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
                if (Equals(_userTags, value)) return;
                _userTags = value;
                // UserTagsStrings derives from UserTags, so it is announced here for the same
                // reason as Status under Messages.
                OnPropertyChanged(nameof(UserTagsStrings));
                OnPropertyChanged(nameof(UserTags));
            }
        }

        [Width(0.0, LengthUnitType.SizeToHeader)]
        [Display(Name = nameof(Lang.AggregateListFieldUserTagsStrings), Order = 14, ResourceType = typeof(Lang))]
        public string UserTagsStrings => UserTags?.TagsString;

        [Width(150.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldDescription), Order = 15, ResourceType = typeof(Lang))]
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

        [Width(150.0, LengthUnitType.Pixel)]
        [Display(Name = nameof(Lang.AggregateListFieldPreview), Order = 16, ResourceType = typeof(Lang))]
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

        public AggregateDescription Aggregate
        {
            get => _aggregate;
            set
            {
                if (Equals(_aggregate, value)) return;
                _aggregate = value;
                OnPropertyChanged(nameof(Aggregate));
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected so subclasses can announce computed properties; the null-conditional skips
        /// raising when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
