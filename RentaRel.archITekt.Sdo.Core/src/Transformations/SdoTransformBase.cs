/*
 * Base for transformation models. It holds the SdoDescription, exposes values read from it, and
 * raises PropertyChanged, DataChanged and CanEditChanged. Subclasses override OnDescriptionSet,
 * which runs both when a description is assigned and when any property of the current one changes.
 * They can also override OnActivated. DataSpaceSet pairs the data space a model would like to use
 * with the one it uses now.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RentaRel.archITekt.Sdo.Core.Data;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations
{
    public abstract class SdoTransformBase : IChangeable, INotifyPropertyChanged
    {
        private SdoDescription _description;

        public SdoDescription Description
        {
            get { return _description; }
            set
            {
                // Assigning the same instance does nothing. Otherwise the old description is
                // unsubscribed, so its changes stop reaching OnDescriptionSet.
                if (Equals(_description, value)) return;

                if (_description != null)
                {
                    _description.PropertyChanged -= OnDescriptionChanged;
                }

                _description = value;

                // Dependent properties are announced before the handler is attached and
                // OnDescriptionSet runs.
                OnPropertyChanged(nameof(DataSpace));
                OnPropertyChanged(nameof(FullPath));
                OnPropertyChanged(nameof(RootPath));
                OnPropertyChanged(nameof(Description));

                // The value must not be null, because subscribing reads its event.
                _description.PropertyChanged += OnDescriptionChanged;

                OnDescriptionSet();
            }
        }

        private void OnDescriptionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the description, whatever its name, reruns OnDescriptionSet.
            OnDescriptionSet();
        }

        /// <summary>
        /// These read through Description, so they need a description to have been assigned.
        /// </summary>
        public string DataSpace => Description.DataSpace;

        public string FullPath => Description.FullFilePath;

        public SchemaPath RootPath => Description.OutputPath;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event System.EventHandler<System.EventArgs> DataChanged;

        /// <summary>
        /// Subclasses call this to raise DataChanged, which SdoRootModel passes on to its own
        /// listeners.
        /// </summary>
        protected void InvokeDataChanged()
        {
            DataChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public event System.EventHandler<System.EventArgs> CanEditChanged;

        private bool _canEdit;


        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                if (_canEdit == value) return;
                _canEdit = value;
                // CanEditChanged is raised before PropertyChanged for CanEdit.
                OnCanEditChanged();
                OnPropertyChanged(nameof(CanEdit));
            }
        }

        protected void OnCanEditChanged()
        {
            CanEditChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public virtual void OnActivated()
        {
        }

        protected virtual void OnDescriptionSet()
        {
        }

    }

    /// <summary>
    /// SdoRootModel loads its paths from Actual and switches to Suggested through FixDataSpace.
    /// </summary>
    public class DataSpaceSet
    {
        /// <summary>
        /// IDataSpace instance that model would like to use.
        /// </summary>
        public RentaRel.archITekt.Sdo.Core.DataSpaces.IDataSpace Suggested { get; set; }

        /// <summary>
        /// IDataSpace instance currently used.
        /// </summary>
        public RentaRel.archITekt.Sdo.Core.DataSpaces.IDataSpace Actual { get; set; }
    }
}
