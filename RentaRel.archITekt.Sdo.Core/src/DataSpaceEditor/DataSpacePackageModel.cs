/*
 * View model for editing a data-space package: it holds the current PackageContext, the selected
 * blocks and the read-only flag, and raises PropertyChanged for them. Assigning Package moves the
 * Modified subscription to the new context, adds missing range and quantization call arguments and
 * a custom-code reference, and refreshes the output schema shown through IDataInteraction. Each
 * Modified event is dispatched through the interaction, flags every output port to cache its
 * schema and reruns that setup. Validate merges the package's own checks with single-output and
 * range-argument errors and a multiple-definition warning.
 */
namespace RentaRel.archITekt.Sdo.Core.DataSpaceEditor {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Api.Aggregates;
    using Services;
    using PropertyChanged;
    using VTS2.Base.Data;
    using VTS2.Base.Data.Map;
    using VTS2.Base.Data.Types;
    using VTS2.Core.Blocks;
    using VTS2.Core.Blocks.Utils;
    using Utils;

    public class DataSpacePackageModel :IDisposable, INotifyPropertyChanged {

        /// <summary>
        /// These names are used both when fields are added to the call-arguments record and when
        /// ValidateInternalErrors checks for them.
        /// </summary>
        public static string RangeMinName = "RangeMin";
        public static string RangeMaxName = "RangeMax";
        public static string QuantizationArgName = "Quantization";
        public static string QuantizedDateArgName = "QuantizationDate";

        public event Action DataChanged;

        readonly IDataInteraction _interaction;
        /// <summary>
        /// Returns a count: a value above 1 yields the multiple-definitions warning, while null or
        /// 1 yields none.
        /// </summary>
        private readonly Func<int?> _predicate;
        private bool isReadOnly;
        private PackageContext package;
        private IReadOnlyCollection<BaseBlock> selectedBlocks = Array.Empty<BaseBlock>();

        public DataSpacePackageModel(IDataInteraction interaction, string package, Func<int?> predicate) {
            _interaction = interaction;
            _predicate = predicate;

            RawPackage = package;

            PackageChanged = new Command(() => DataChanged?.Invoke());
        }

        public bool IsReadOnly {
            get { return this.isReadOnly; }
            set {
                if (this.isReadOnly == value) {
                    return;
                }

                this.isReadOnly = value;
                this.OnPropertyChanged(nameof(this.IsReadOnly));
            }
        }

        public PackageContext Package {
            get { return this.package; }
            set {
                // Assigning an equal context is ignored, so the setup in OnPackageChanged runs
                // only for a different one.
                if (Equals(this.package, value)) {
                    return;
                }

                PackageContext prev = this.package;
                this.package = value;
                this.OnPropertyChanged(nameof(this.Package));
                // PropertyChanged fires before OnPackageChanged adds any missing arguments, so
                // handlers first see the context without them.
                this.OnPackageChanged(prev, value);
            }
        }

        public string RawPackage { get; }

        public System.Windows.Input.ICommand PackageChanged { get; }

        public IReadOnlyCollection<BaseBlock> SelectedBlocks {
            get { return this.selectedBlocks; }
            set {
                // Equals compares the collection objects, so for arrays and lists a new collection
                // holding the same blocks still counts as a change. The schema is refreshed before
                // PropertyChanged fires.
                if (Equals(this.selectedBlocks, value)) {
                    return;
                }

                this.selectedBlocks = value;
                this.OnSelectedBlocksChanged();
                this.OnPropertyChanged(nameof(this.SelectedBlocks));
            }
        }

        private void OnSelectedBlocksChanged() {
            if (this.Package == null) {
                return;
            }

            // With more than one output port no schema is shown; Validate
            // reports that case as an error.
            List<OutputPortBlock> outputPorts = this.Package.AllPackageBlocks.OfType<OutputPortBlock>().Take(2).ToList();
            // Take(2) stops after two ports, which is enough to tell exactly one port apart from
            // none or several.
            OutputPortBlock outputPort = outputPorts.Count == 1 ? outputPorts[0] : null;
            if (this.SelectedBlocks.Count > 0 || outputPort == null) {
                this._interaction.ShowSchema(null);
                return;
            }

            // The cached schema is reused only when the port is flagged to cache and already holds
            // one. Otherwise the schema is rebuilt from the port's record schema, and a null
            // record schema shows no schema.
            SchemaSpec schema = !outputPort.ShouldCacheSchema || outputPort.CachedSchema == null
                ? outputPort.Output_GetRecordSchema()?.WrapInNewSchema()
                : outputPort.CachedSchema;
            this._interaction.ShowSchema(schema);
        }

        /// <summary>
        /// Without a root record nothing is added. Schemas are reprocessed only when at least one
        /// of the two fields was added.
        /// </summary>
        private static void AddRangeFieldsWhenNeeded(PackageContext packageContext) {
            RecordSpec entryPointArgsRecord = packageContext.CallArgumentsSchema.RootRecord;
            if (entryPointArgsRecord == null) {
                return;
            }

            // Both calls run before the check, so RangeMax is still added when RangeMin already
            // existed, and the reverse.
            bool changed1 = AddFieldWhenNeeded(entryPointArgsRecord, RangeMinName, "Inclusive #MIN of a partition from clustered task");
            bool changed2 = AddFieldWhenNeeded(entryPointArgsRecord, RangeMaxName, "Inclusive #MAX of a partition from clustered task");

            if (!changed1 && !changed2) return;

            packageContext.ProcessSchemas();
        }
        /// <summary>
        /// Acts only when the root record has a DateTime field other than QuantizationDate. It then
        /// adds Quantization as a constant string and QuantizationDate as a DateTime whose
        /// expression is built from the first such field's name. Each field added pushes a new
        /// package version.
        /// </summary>
        private static void AddArgsWhenNeeded(PackageContext packageContext) {

            var args = packageContext.CallArgumentsSchema;
            var entryPointArgsRecord = args?.RootRecord;
            // QuantizationDate is excluded so the generated field never counts as the source date;
            // a record whose only DateTime field is QuantizationDate gets nothing.
            var date = entryPointArgsRecord?.Fields.Where(x => !x.Name.Equals(QuantizedDateArgName)).FirstOrDefault(x => x.Type is Vts2DateTime);

            if (date == null) return;

            var Quantization = entryPointArgsRecord.Fields.FirstOrDefault(x => string.Equals(x.Name, QuantizationArgName));
            if (Quantization == null) {
                var quant = new FieldSpec(args, QuantizationArgName) {
                    Type = Vts2String.InstanceUnknownSize
                };
                quant.AnnotationsAdd(new AConst());
                entryPointArgsRecord.Fields.Add(quant);
                packageContext.VersionPush();
            }

            var quantizedDate = entryPointArgsRecord.Fields.FirstOrDefault(x => string.Equals(x.Name, QuantizedDateArgName));
            if (quantizedDate == null) {
                var quant = new FieldSpec(args, QuantizedDateArgName) {
                    Type = Vts2DateTime.Sm_onlyInstance
                };
                quant.AnnotationsAdd(new AExpression(date.Name.GetQuantizationFormula(QuantizationArgName)));
                entryPointArgsRecord.Fields.Add(quant);
                packageContext.VersionPush();
            }

        }
        /// <summary>
        /// Returns true only when a field was added, as a constant decimal with precision 0 that
        /// carries the description. Names are compared with ordinal, case-sensitive equality.
        /// </summary>
        private static bool AddFieldWhenNeeded(RecordSpec record, string fieldName, string description) {
            if (record == null || record.Fields.Any(x => x.Name == fieldName)) {
                return false;
            }

            var newField = new FieldSpec() {
                Name = fieldName,
                Type = new Vts2Decimal() { Precision = 0 }
            };
            newField.AnnotationsAdd(new ADescription(description));
            newField.AnnotationsAdd(new AConst());
            record.Fields.Add(newField);
            return true;
        }

        /// <summary>
        /// The handler is removed from the old context before being added to the new one. When
        /// called from OnPackageModified, both are the same context, so the handler is re-attached
        /// once rather than doubled.
        /// </summary>
        private void OnPackageChanged(PackageContext prev, PackageContext newOne) {

            if (prev != null) {
                prev.Modified -= this.OnPackageModified;
            }

            if (newOne == null) {
                return;
            }

            newOne.Modified += this.OnPackageModified;

            AddRangeFieldsWhenNeeded(newOne);
            AddArgsWhenNeeded(newOne);
            newOne.AddSdoCustomCodeReference();
            this.OnSelectedBlocksChanged(); // in case we need to re-calculate the schema in the output...
        }

        private void OnPackageModified(object sender, PackageContext.ModifiedEventArgs e) {
            this._interaction.Dispatch(() => {
                foreach (OutputPortBlock outputPort in this.Package.AllPackageBlocks.OfType<OutputPortBlock>()) {
                    outputPort.ShouldCacheSchema = true;
                }

                // Passing the current context as both old and new reruns the argument setup and
                // the schema refresh without replacing the package.
                this.OnPackageChanged(this.Package, this.Package);
            });
        }

        /// <summary>
        /// With no package, returns an empty sequence. Otherwise it pushes a version, then lists
        /// the package's results (message and status from their second and third items), then
        /// internal errors, then warnings. The internal checks run only as the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<Tuple<string, ErrorStatus>> Validate() {
            if (this.Package == null) {
                return Enumerable.Empty<Tuple<string, ErrorStatus>>();
            }

            Package.VersionPush();
            return
                this.Package.Validate().Select(i => Tuple.Create(i.Item2, i.Item3))
                    .Concat(ValidateInternalErrors().Select(i => Tuple.Create(i, ErrorStatus.Error)))
                    .Concat(ValidateInternalWarnings().Select(i => Tuple.Create(i, ErrorStatus.Warning)));
        }

        /// <summary>
        /// Without a root record, the checks stop after the output-port count. Any range field that
        /// is absent or whose type is not exactly Vts2Decimal gets an error with %name% replaced,
        /// RangeMax first; for example, a string-typed RangeMin yields one error naming RangeMin.
        /// </summary>
        private IEnumerable<string> ValidateInternalErrors() {
            // check if we have just one output...
            if (this.Package.AllPackageBlocks.OfType<OutputPortBlock>().Count() != 1) {
                yield return Lang.DataSpaceSingleOutputPort;
            }

            // check if we have Range arguments and they are of the correct type...
            SchemaObjCollection<FieldSpec,VTS2.Base.Data.SchemaRT.FieldSpecF> callArgsFields = this.Package.CallArgumentsSchema.RootRecord?.Fields;
            if (callArgsFields == null) {
                yield break;
            }

            foreach (string required in new[] { RangeMaxName, RangeMinName }.Where(i => callArgsFields[i]?.Type.GetType() != typeof(Vts2Decimal))) {
                yield return Lang.DataSpaceNumericArgumentRequired.Replace("%name%", required);
            }
        }

        private IEnumerable<string> ValidateInternalWarnings() {
            if (this._predicate.Invoke() > 1) {
                yield return Lang.DataSpaceMultipleDefinitions;
            }
        }

        /// <summary>
        /// Only the Modified subscription is released; the package itself is left untouched.
        /// </summary>
        public void Dispose() {
            if (this.Package != null) {
                this.Package.Modified -= this.OnPackageModified;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
