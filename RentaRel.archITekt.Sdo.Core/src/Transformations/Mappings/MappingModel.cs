/*
 * Edits a mapping that wraps one event-receptor aggregate. Input mappings lead from the outer data
 * space into the aggregate's dependencies, and output mappings lead from the aggregate's output
 * schema. Changes to either list pulse a signal, whether they come from collection events or from
 * the modified commands. After 500 ms without another pulse, the matching validator may replace
 * the list with a corrected copy and raise data changed. OnDescriptionSet builds the schemas and
 * loads the initial data, and GetMetaDescription turns the current mappings into the aggregate's
 * inputs and outputs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Input;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Reactive;
using RentaRel.archITekt.Sdo.Core.Services;
using RentaRel.archITekt.Sdo.Core.Utils;
using RentaRel.Framework.ComponentModel.LocalizedAttributes;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings
{
	[LocalizedDisplayName("DesignerNameMapping", typeof(Lang))]
	public class MappingModel : SdoTransformBase, IWithMetaDescription
	{
		private readonly ISdoSpaceCatalog _sdoSpaces;
		private readonly Mappings _mappings;
		private readonly IDataInteraction _interaction;
		private MappingData _initialDto;
		private SchemaSpec _outerDataSpace;
		private RecordSpec _innerInputSchema;
		private SchemaSpec _innerOutputSchema;
		/// <summary>
		/// While this flag is set, throttled checks are skipped, so replacing a mapping list during
		/// a check doesn't start another one.
		/// </summary>
		private readonly ScopedFlag _selfChange = new ScopedFlag();
		/// <summary>
		/// Pulsed on every change to the input mappings; the constructor throttles it so a burst of
		/// edits leads to one validation.
		/// </summary>
		private readonly SignalingSource<int> _inputChanged = ReactiveSource.Signal<int>(1);
		private readonly SignalingSource<int> _outputChanged = ReactiveSource.Signal<int>(1);
		private ObservableCollection<SimpleSchemaOperation> _inputMappings = new ObservableCollection<SimpleSchemaOperation>();
		private ObservableCollection<SimpleSchemaOperation> _outputMappings = new ObservableCollection<SimpleSchemaOperation>();
		private string _inputRootPath;
		private string _outputRootPath;
		private AggregateDescription _mappedAggregate;

		public MappingModel(
			IAggregateDescriptionSource aggregates, 
			ISdoSpaceCatalog sdoSpaces, 
			Mappings mappings,
			IDataInteraction interaction,
			MappingData dto = null)
		{
			// Validation runs only after 500 ms with no further pulse, and it is delivered on the
			// synchronization context that was current when the constructor ran.
			_inputChanged
				.Throttle(TimeSpan.FromMilliseconds(500))
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(i => OnThrottledMappingsChange(CheckInputMappings));

			_outputChanged
				.Throttle(TimeSpan.FromMilliseconds(500))
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(i => OnThrottledMappingsChange(CheckOutputMappings));

			// Lets the view report edits inside an existing mapping item through the same
			// throttled signal, since such edits raise no collection event.
			InputMappingsModified = new Command(() =>
			{
				_inputChanged.Pulse();
			});

			OutputMappingsModified = new Command(() =>
			{
				_outputChanged.Pulse();
			});

			// Only event-receptor aggregates can be mapped; sorting by data space and then by full
			// path gives the list a stable order.
			Aggregates = aggregates.ReadAll()
				.Where(i => i.Class == AggregateClass.EventReceptor)
				.OrderBy(i => i.DataSpace)
				.ThenBy(i => i.FullPath)
				.ToList();
			
			_sdoSpaces = sdoSpaces;
			_mappings = mappings;
			_interaction = interaction;

			// Kept until OnDescriptionSet, because setting MappedAggregate while loading builds
			// schemas that read Description.
			_initialDto = dto;
		}

		private void OnThrottledMappingsChange(Action action)
		{
			if (_selfChange) return;
			using (_selfChange.Set())
			{
				action();
				InvokeDataChanged();
			}
		}

		private void OnInputCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			_inputChanged.Pulse();
		}

		private void OnOutputCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			_outputChanged.Pulse();
		}

		private void CheckInputMappings()
		{
			// The validator returns the list corrected against the input root path and the outer
			// data space, with messages in Informations; an unchanged result shows nothing and
			// keeps the list.
			var check = InputMappingValidator.Validate(InputMappings, Description.InputDataPath, OuterDataSpace);
			if (InputMappings.SequenceEqual(check.Value)) return;
			if (check.Informations.Count > 0)
			{
				_interaction.ShowMessage(string.Join(Environment.NewLine, check.Informations));
			}
			using (_selfChange.Set())
			{
				// The handler moves to the new collection so that only the bound list pulses the
				// signal, and the setter announces the swap.
				InputMappings.CollectionChanged -= OnInputCollectionChanged;
				InputMappings = new ObservableCollection<SimpleSchemaOperation>(check.Value);
				InputMappings.CollectionChanged += OnInputCollectionChanged;
			}
			InvokeDataChanged();
		}

		private void CheckOutputMappings()
		{
			// Same steps as the input check, but validated against the output root path and the
			// inner output schema.
			var check = OutputMappingValidator.Validate(OutputMappings, Description.OutputPath, InnerOutputSchema);
			if (OutputMappings.SequenceEqual(check.Value)) return;
			if (check.Informations.Count > 0)
			{
				_interaction.ShowMessage(string.Join(Environment.NewLine, check.Informations));
			}
			using (_selfChange.Set())
			{
				OutputMappings.CollectionChanged -= OnOutputCollectionChanged;
				OutputMappings = new ObservableCollection<SimpleSchemaOperation>(check.Value);
				OutputMappings.CollectionChanged += OnOutputCollectionChanged;
			}
			InvokeDataChanged();
		}

		protected override void OnDescriptionSet()
		{
			// The field is cleared before loading, so a later call can't add the same mappings a
			// second time.
			if (_initialDto != null)
			{
				var dto = _initialDto;
				_initialDto = null;
				LoadDto(dto);
			}

			// Removing each handler before adding it keeps exactly one subscription per
			// collection, even when this runs more than once.
			InputMappings.CollectionChanged -= OnInputCollectionChanged;
			OutputMappings.CollectionChanged -= OnOutputCollectionChanged;
			InputMappings.CollectionChanged += OnInputCollectionChanged;
			OutputMappings.CollectionChanged += OnOutputCollectionChanged;

			InputRootPath = Description.InputDataPath.ToString();
			OutputRootPath = Description.OutputPath.ToString();

			// With no aggregate, the outer schema is the whole data space and there is no output
			// schema.
			OuterDataSpace = BuildOuterSchema(MappedAggregate);
			InnerOutputSchema = MappedAggregate != null
				? _mappings.BuildOutputSchemaOrNull(SelfId, MappedAggregate.GlobalUniqueId, Description.OutputPath.ToString())
				: null;
		}

		private void LoadDto(MappingData dto)
		{
			// An aggregate is looked up only when both data space and aggregate name are set; an
			// id not found among Aggregates leaves MappedAggregate null.
			var aggregateId = string.IsNullOrEmpty(dto.InputAggregate) || string.IsNullOrEmpty(dto.InputDataSpace)
				? (AggregateGlobalId?)null
				: new AggregateGlobalId(dto.InputDataSpace, dto.InputAggregate);
			if (aggregateId != null)
			{
				MappedAggregate = Aggregates.FirstOrDefault(i => i.GlobalUniqueId == aggregateId.Value);
			}
			using (_selfChange)
			{
				// A missing input or output list loads as empty.
				InputMappings.AddRange(dto.Input ?? Enumerable.Empty<SimpleSchemaOperation>());
				OutputMappings.AddRange(dto.Output ?? Enumerable.Empty<SimpleSchemaOperation>());
			}
		}

		public SchemaSpec OuterDataSpace
		{
			get { return _outerDataSpace; }
			private set
			{
				if (Equals(_outerDataSpace, value)) return;
				_outerDataSpace = value;
				OnPropertyChanged();
			}
		}

		public RecordSpec InnerInputSchema
		{
			get { return _innerInputSchema; }
			private set
			{
				if (Equals(_innerInputSchema, value)) return;
				_innerInputSchema = value;
				OnPropertyChanged();
			}
		}

		public SchemaSpec InnerOutputSchema
		{
			get { return _innerOutputSchema; }
			private set
			{
				if (Equals(_innerOutputSchema, value)) return;
				_innerOutputSchema = value;
				OnPropertyChanged();
			}
		}

		public ICommand InputMappingsModified { get; }

		public ICommand OutputMappingsModified { get; }

		public IReadOnlyCollection<AggregateDescription> Aggregates { get; }
		public ObservableCollection<SimpleSchemaOperation> InputMappings
		{
			get { return _inputMappings; }
			private set
			{
				if (Equals(_inputMappings, value)) return;
				_inputMappings = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<SimpleSchemaOperation> OutputMappings
		{
			get { return _outputMappings; }
			private set
			{
				if (Equals(_outputMappings, value)) return;
				_outputMappings = value;
				OnPropertyChanged();
			}
		}

		public string InputRootPath
		{
			get { return _inputRootPath; }
			private set
			{
				if (string.Equals(_inputRootPath, value, StringComparison.Ordinal)) return;
				_inputRootPath = value;
				OnPropertyChanged();
			}
		}

		public string OutputRootPath
		{
			get { return _outputRootPath; }
			private set
			{
				if (string.Equals(_outputRootPath, value, StringComparison.Ordinal)) return;
				_outputRootPath = value;
				OnPropertyChanged();
			}
		}

		public AggregateDescription MappedAggregate
		{
			get { return _mappedAggregate; }
			set
			{
				// All three schemas are rebuilt before listeners are notified, so property-change
				// handlers see schemas that match the new aggregate.
				if (Equals(_mappedAggregate, value)) return;
				_mappedAggregate = value;
				OnMappedAggregateChanged();
				OnPropertyChanged();
			}
		}

		private void OnMappedAggregateChanged()
		{
			OuterDataSpace = BuildOuterSchema(MappedAggregate);
			InnerInputSchema = MappedAggregate != null ? AggregateToInputSchema(MappedAggregate) : null;
			InnerOutputSchema = MappedAggregate != null
				? _mappings.BuildOutputSchemaOrNull(SelfId, MappedAggregate.GlobalUniqueId, Description.OutputPath.ToString())
				: null;
		}

		/// <summary>
		/// Identifies this mapping's own aggregate by its data space and by the output path
		/// combined with the local name from the file.
		/// </summary>
		private AggregateGlobalId SelfId => new AggregateGlobalId(
			Description.DataSpace,
			AggregatePath.Combine(Description.OutputPath.ToString(), Description.LocalNameFromFile()));

		private RecordSpec AggregateToInputSchema(AggregateDescription aggregate)
		{
			var dataSpace = _sdoSpaces.Get(aggregate.DataSpace).LoadSchema();
			var outerRecord = dataSpace.RootRecord;
			var record = new RecordSpec {Name = Lang.MappingInputRecordName};
			// Each dependency becomes one input field. A declared data type builds the field from
			// the last path segment; otherwise the field is resolved by path from the aggregate's
			// data-space root record.
			foreach (var dependency in aggregate.Dependencies)
			{
				var path = new SchemaPath(dependency.FullPath);
				var field = dependency.DataType != null
					? new FieldSpec
					{
						Name = path.LastName,
						Type = VtsTypes.FromAggregateDataTypeOrString(dependency.DataType.Value.Type),
						Mandatory = dependency.DataType.Value.Mandatory
					}
					: outerRecord.ResolveField(path);
				// Every imported field is marked as an input with SdoInputAnnotation.
				record
					.ImportField(field)
					.AnnotationsAdd(new SdoInputAnnotation());
			}
			return record;
		}

		private SchemaSpec BuildOuterSchema(AggregateDescription innerAggregate)
		{
			var dataSpace = _sdoSpaces.Get(Description.DataSpace).LoadSchema();
			// A missing aggregate, or one from another data space, leaves the whole data space
			// unfiltered.
			if (innerAggregate == null) return dataSpace;
			if (innerAggregate.DataSpace != Description.DataSpace) return dataSpace;
			// Filtering works on a clone so that the loaded schema keeps its fields.
			var schema = dataSpace.Clone();
			var selfId = SelfId;
			var innerId = innerAggregate.GlobalUniqueId;
			// Drops fields whose ASdoInfo parent is this mapping or the wrapped aggregate; fields
			// without that annotation always stay.
			schema.RootRecord.FilterFieldsInPlace(
				i =>
				{
					var parent = i.GetAnnotation<ASdoInfo>()?.ParentId;
					return parent == null || (parent != selfId && parent != innerId);
				});
			return schema;
		}

		public MetaData GetMetaDescription()
		{
			// Without an aggregate or an output schema there is nothing to describe, so the result
			// is empty.
			if (MappedAggregate == null || InnerOutputSchema == null)
				return MetaData.Empty();

			var input = new RecordOperations {Operations = InputMappings, RootRecord = OuterDataSpace.RootRecord};
			var output = new RecordOperations { Operations = OutputMappings, RootRecord = InnerOutputSchema.RootRecord };
			// Both mapping lists go in with their root records and the aggregate's dependencies;
			// the computed inputs become dependencies, and the outputs are copied as they are.
			var calc = _mappings.FindMappings(input, output, Description, MappedAggregate.Dependencies);

			return MetaData.Single(new Aggregate
			{
				Name = Description.LocalNameFromFile(),
				Outputs = calc.Outputs.ToList(),
				Input = calc.Inputs.Select(i => new AggregateDependency((string)i)).ToList()
			});
		}
	}
}
