/*
 * Wraps a transformation model with the input path, output path and data space chosen for it, plus
 * the schema paths offered to pickers. The constructor reads its starting values from the
 * description while a flag is set, so those values are not written back and raise no DataChanged.
 * After that, each change to a path or the data space is copied into Data.Description and raises
 * DataChanged. Paths come from a SchemaPathSource over the actual data space, and FixDataSpace
 * moves it to the suggested one. Errors join this model's own path check with those of the wrapped
 * data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations
{
    public class SdoRootModel : IChangeable, System.IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// While set, the three write-back handlers return at once. The error re-check and the
        /// PropertyChanged notifications still run.
        /// </summary>
        private readonly ScopedFlag _selfChange = new ScopedFlag();
        private SchemaPathSource _source;
        private string _dataSpace;
        private IReadOnlyList<SchemaPath> _paths;
        private SchemaPath _outputPath;
        private SchemaPath _inputDataPath;

        public SdoRootModel(DataSpaceSet dataSpaces, SdoDescription description, SdoTransformBase dataModel)
        {
            Data = dataModel ?? throw new System.ArgumentNullException(nameof(dataModel));

            // The setters run inside the flag's scope, so values taken from the description are
            // not copied back into it.
            using (_selfChange.Set())
            {
                InputDataPath = description.InputDataPath;
                OutputPath = description.OutputPath;
                DataSpace = description.DataSpace;
                SuggestedDataSpace = dataSpaces.Suggested;
            }

            // Forwards the data's DataChanged with this model as the sender.
            Data.DataChanged += (_, __) => DataChanged?.Invoke(this, System.EventArgs.Empty);
            if (Data is IWithErrors withErrors)
            {
                withErrors.ErrorsChanged += i => ErrorsChanged?.Invoke(i);
            }
            // The description is handed to the data only after the setters have run. The base
            // setter then subscribes to its PropertyChanged.
            Data.Description = description;

            // A null old source means there is nothing to unsubscribe or dispose.
            _source = RebindPathSource(null, dataSpaces.Actual);
            Paths = _source.LoadPaths();

            // The DataSpace name is set last and outside the flag's scope. If the name differs,
            // the change is written to the description and both DataChanged and DataSpaceChanged
            // are raised.
            FixDataSpace = new Command(() =>
            {
                _source = RebindPathSource(_source, SuggestedDataSpace);
                Paths = _source.LoadPaths();
                DataSpace = SuggestedDataSpace.Name;
            });
        }

        /// <summary>
        /// Unsubscribes before disposing, so the old source cannot call back into this model. The
        /// new source is wired to the handler that reloads Paths.
        /// </summary>
        private SchemaPathSource RebindPathSource(SchemaPathSource old, IDataSpaceSource newSource)
        {
            if (old != null)
            {
                old.DataSpaceChanged -= OnDataSpaceChanged;
                old.Dispose();
            }

            var src = new SchemaPathSource(newSource);
            src.DataSpaceChanged += OnDataSpaceChanged;

            return src;
        }

        public event System.Action<IEnumerable<ErrorData>> ErrorsChanged;

        public SdoTransformBase Data { get; }

        /// <summary>
        /// Current, valid data space's name.
        /// </summary>
        public string DataSpace
        {
            get => _dataSpace;
            private set
            {
                // Names are compared ordinally. An identical name raises nothing.
                if (string.Equals(_dataSpace, value, System.StringComparison.Ordinal)) return;

                _dataSpace = value;
                // The description is updated and DataSpaceChanged is raised before PropertyChanged
                // for DataSpace.
                OnDataSpaceChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataSpace)));
            }
        }


        /// <summary>
        /// Ideal data space.
        /// </summary>
        public IDataSpace SuggestedDataSpace { get; }

        public ICommand FixDataSpace { get; }

        /// <summary>
        /// Values to present in tree-pickers.
        /// </summary>
        public IReadOnlyList<SchemaPath> Paths
        {
            get => _paths;
            private set
            {
                if (Equals(_paths, value)) return;

                _paths = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Paths)));
            }
        }

        public SchemaPath OutputPath
        {
            get => _outputPath;
            set
            {
                if (Equals(_outputPath, value)) return;

                _outputPath = value;
                // Changing either path re-reports the errors through ErrorsChanged and notifies
                // PathHierarchyValid before the path's own notifications.
                OnPathHierarchyValidChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PathHierarchyValid)));
                OnOutputPathChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OutputPath)));
            }
        }

        /// <summary>
        /// Which aggregates we gonna load.
        /// </summary>
        public SchemaPath InputDataPath
        {
            get => _inputDataPath;
            set
            {
                if (Equals(_inputDataPath, value)) return;

                _inputDataPath = value;
                OnPathHierarchyValidChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PathHierarchyValid)));
                OnInputDataPathChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputDataPath)));
            }
        }

        /// <summary>
        /// False while either path is unset, or when the output path does not start with the input
        /// path as SchemaPath.StartsWith defines it.
        /// </summary>
        public bool PathHierarchyValid => InputDataPath != null && OutputPath != null && OutputPath.StartsWith(InputDataPath);

        /// <summary>
        /// Handles the source's event by reloading Paths. It is separate from the parameterless
        /// overload, which writes back to the description.
        /// </summary>
        private void OnDataSpaceChanged(object sender, System.EventArgs e)
        {
            Paths = _source.LoadPaths();
        }

        private void OnPathHierarchyValidChanged()
        {
            ErrorsChanged?.Invoke(GetErrors());
        }

        public bool CanEdit
        {
            get => Data.CanEdit;
            set
            {
                // CanEdit is stored on Data. This model raises its own PropertyChanged only when
                // the value actually changes.
                if (CanEdit == value) return;

                Data.CanEdit = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanEdit)));
            }
        }

        public MetaDescription GetMetaData(System.Type dtoType)
        {
            // Data that does not provide a meta description yields MetaData.Empty().
            var dataSpaceAggregates = (Data as IWithMetaDescription)?.GetMetaDescription() ?? MetaData.Empty();

            return new MetaDescription
            {
                Aggregates = dataSpaceAggregates.Aggregates.OrderBy(i => i.Name).ToList(),
                DataSpace = DataSpace,
                OutputPath = OutputPath?.ToString(),
                InputDataPath = InputDataPath?.ToString(),
                Preview = dataSpaceAggregates.Preview,
                Type = dtoType.Name
            };
        }

        public event System.EventHandler<System.EventArgs> DataChanged;

        public event System.EventHandler<System.EventArgs> DataSpaceChanged;

        public void OnActivated()
        {
            Data.OnActivated();
        }

        private void OnInputDataPathChanged()
        {
            if (_selfChange)
            {
                return;
            }
            Data.Description.InputDataPath = InputDataPath;
            DataChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void OnOutputPathChanged()
        {
            if (_selfChange)
            {
                return;
            }
            Data.Description.OutputPath = OutputPath;
            DataChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void OnDataSpaceChanged()
        {
            if (_selfChange)
            {
                return;
            }
            Data.Description.DataSpace = DataSpace;
            DataChanged?.Invoke(this, System.EventArgs.Empty);
            // DataSpaceChanged is raised only here, after construction and only for a new name.
            DataSpaceChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public IEnumerable<ErrorData> GetErrors()
        {
            var baseErrors = (Data as IWithErrors)?.GetErrors() ?? Enumerable.Empty<ErrorData>();
            // This model's own errors are tagged with itself, so MarkInvalidElement can recognise
            // and skip them.
            var selfErrors = SelfErrors().Select(i => new ErrorData
            {
                Tag = this,
                Message = i
            });

            // This model's own errors come first, then those of the wrapped data.
            return selfErrors.Concat(baseErrors);
        }

        private IEnumerable<string> SelfErrors()
        {
            if (!PathHierarchyValid)
            {
                yield return Lang.SdoRootInputOutputMisalignment;
            }
        }

        public void Dispose()
        {
            // Unsubscribes before disposing the source, then disposes the data if it is
            // disposable.
            _source.DataSpaceChanged -= OnDataSpaceChanged;
            _source.Dispose();
            (Data as System.IDisposable)?.Dispose();
        }

        public void MarkInvalidElement(object tag)
        {
            // Tags that point to this model are not forwarded. All other tags go to the data when
            // it reports errors.
            if (tag != this && Data is IWithErrors withErrors)
            {
                withErrors.MarkInvalidElement(tag);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
