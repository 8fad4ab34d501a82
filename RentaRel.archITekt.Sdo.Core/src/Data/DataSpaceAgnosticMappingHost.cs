namespace RentaRel.archITekt.Sdo.Core.Data
{
    using VTS2.Base;
    using VTS2.Base.Data;
    using VTS2.Base.Data.Dictionaries;
    using VTS2.Base.Data.Map;
    using VTS2.Base.Expression;
    using VTS2.Base.Expression.CustomCode;
    using VTS2.Base.Expression.TypeSystem;

    /// <summary>
    /// Mapping host with no dictionary repository and no arguments record, so both members return
    /// null.
    /// </summary>
    public class DataSpaceAgnosticMappingHost : IMappingHost
    {

        #region Constructors and Destructors

        public DataSpaceAgnosticMappingHost()
        {
            // The common converters are filled into the default policy straight after the policy
            // is created.
            this.ConversionPolicy = new ConversionPolicy();
            ConversionPolicy.NamedPolicy.FillCommonConverters(this.ConversionPolicy.DefaultPolicy);
        }

        /// <summary>
        /// The register common functions and data trees.
        /// </summary>
        /// <param name="expressionGroup">
        /// The expression group.
        /// </param>
        public void RegisterCommonFunctionsAndDataTrees(ExpressionGroup expressionGroup)
        {
            // All three providers are registered under an empty prefix, so their functions are
            // called without qualification.
            expressionGroup.RegisterFunctionProvider(
                "",
                new VtsFunctionProvider(typeof(CommonArithOperators), new CommonArithOperators()),
                (_, __) => new CommonArithOperators());
            expressionGroup.RegisterFunctionProvider(
                "",
                new VtsFunctionProvider(typeof(CommonAggregationOperators), CommonAggregationOperators.I),
                (_, __) => CommonAggregationOperators.I);
            expressionGroup.RegisterFunctionProvider(
                "",
                new VtsFunctionProvider(typeof(CommonRecordOperators), CommonRecordOperators.I),
                (_, __) => CommonRecordOperators.I);
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// No dictionary repository is supplied.
        /// </summary>
        IDictionaryRepository IMappingHost.DictRepo => null;

        #endregion

        /// <summary>
        /// Gets the conversion policy.
        /// </summary>
        public ConversionPolicy ConversionPolicy { get; }

        /// <summary>
        /// Gets a value indicating whether report error from dictionaries.
        /// </summary>
        public bool ReportErrorFromDictionaries => false;

        /// <summary>
        /// Gets a value indicating whether report error from parsers.
        /// </summary>
        public bool ReportErrorFromParsers => false;

        /// <summary>
        /// Gets a value indicating whether control type lengths.
        /// </summary>
        public bool ControlTypeLengths => false;

        /// <summary>
        /// Gets a value indicating whether dictionary key sensitive.
        /// </summary>
        public bool DicKeySensitive => false;

        /// <summary>
        /// Gets a value indicating whether dictionary trim key.
        /// </summary>
        public bool DicTrimKey => false;

        /// <summary>
        /// All host flags here are fixed to false; errors from dictionaries and parsers are not
        /// reported.
        /// </summary>
        public bool UseDbConnectionStatistics => false;

        /// <summary>
        /// Gets the arguments rec.
        /// </summary>
        DataRecord IMappingHost.ArgumentsRec => null;

        /// <summary>
        /// Gets a value indicating whether is rt clone.
        /// </summary>
        public bool IsRtClone => false;
    }

}
