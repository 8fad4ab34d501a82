/*
 * Describes where a transformation file lives and which data space, input path and output path it
 * uses, and raises change notifications when any of these changes. It also exposes the two paths
 * as strings through ISdoMetaContext, so runtime code can read them without the SchemaPath type.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core
{
    public class SdoDescription : INotifyPropertyChanged, ISdoMetaContext
    {
        private string _dataSpace;
        private SchemaPath _outputPath;
        private SchemaPath _inputDataPath;

        public SdoDescription(string dataSpace)
        {
            DataSpace = dataSpace;
        }

        public string DataSpace
        {
            get { return _dataSpace; }
            set
            {
                // A setter that receives the current value raises no event; the same rule holds
                // for each property below.
                if (string.Equals(_dataSpace, value)) return;
                _dataSpace = value;
                OnPropertyChanged();
            }
        }

        public SchemaPath OutputPath
        {
            get { return _outputPath; }
            set
            {
                if (Equals(_outputPath, value)) return;
                _outputPath = value;
                // Raises a second notification under the explicit interface member's full name, so
                // listeners watching either the SchemaPath property or the string interface view
                // learn of the change.
                OnPropertyChanged("RentaRel.archITekt.Sdo.Api.Runtime.ISdoMetaContext.OutputPath");
                OnPropertyChanged();
            }
        }

        public SchemaPath InputDataPath
        {
            get { return _inputDataPath; }
            set
            {
                if (Equals(_inputDataPath, value)) return;
                _inputDataPath = value;
                OnPropertyChanged("RentaRel.archITekt.Sdo.Api.Runtime.ISdoMetaContext.InputDataPath");
                OnPropertyChanged();
            }
        }

        private string _fullFilePath;

        public string FullFilePath
        {
            get { return _fullFilePath; }
            set
            {
                if (string.Equals(_fullFilePath, value)) return;
                _fullFilePath = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Converts on every read, so the path must already be set, as the constructor does not set
        /// it.
        /// </summary>
        string ISdoMetaContext.OutputPath => OutputPath.ToString();
        string ISdoMetaContext.InputDataPath => InputDataPath.ToString();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
