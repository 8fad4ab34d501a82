/*
 * Parses a VTS formula against a schema and reports its rewritten text, the input and template
 * paths it references, its result type and its critical errors. Analyze converts the templated
 * items to fields, builds a ValueExpression through CreateValueExpression, parses it, then
 * evaluates its schema to pick references and type. CreateValueExpression chooses the record the
 * formula starts from and registers it under an empty name. It adds an optional template record
 * under the template tree name, then lets the supplied provider fill the group before creating the
 * expression.
 */
namespace RentaRel.archITekt.Sdo.Core.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DecisionTable;
    using Sdo.Api.Aggregates;
    using DataSpaces;
    using MetaParser.Parser;
    using VTS2.Base.Data;
    using VTS2.Base.Data.SchemaRT;
    using VTS2.Base.Data.Types;
    using VTS2.Base.Expression;
    using VTS2.Base.Utilities;

    public class VtsFormulaAnalyzer : IAnalyzer
    {
        /// <summary>
        /// These reference trees are left out of the input references; "ARG" references are
        /// reported as template references instead.
        /// </summary>
        private static readonly HashSet<string> IgnorableTrees =
            new HashSet<string>(StringComparer.Ordinal)
            {
                "ARG",
                "vars"
            };

        /// <summary>
        /// Matches record names containing "agrega" or "aggrega" in any case; it selects a fallback
        /// starting record for formulas that contain "..\".
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex AggregatesName =
            new System.Text.RegularExpressions.Regex(
                @"agg?rega",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions
                    .RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.Compiled |
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        /// <summary>
        /// A failed parse returns AnalysisResult.Empty for the formula and does no further work.
        /// When schema evaluation gives no type, or no reference resolves to a field, inputs fall
        /// back to plain schema paths combined with RootPath and template references are empty. An
        /// unknown or unconvertible type becomes a non-mandatory string.
        /// </summary>
        public AnalysisResult Analyze(AnalysisInput input)
        {
            // Select is lazy, so ConvertToField, which throws on an unsupported type, runs only
            // when the fields are enumerated.
            IEnumerable<FieldSpec> templateFields =
                input.TemplatedFields.Select(t => ConvertToField(t.Name, t.Type));

            ValueExpression formulaExpression = this.CreateValueExpression(input.ExpressionProvider,
                input.Formula, input.Schema, input.RootPath, templateFields);
            formulaExpression.SetThis(input.ThisContext);

            if (!formulaExpression.Parse(input.Formula))
            {
                return AnalysisResult.Empty(input.Formula);
            }

            Vts2TypeInfo typInfo = formulaExpression.EvalSchema();
            // Materialised because it is counted and enumerated more than once below.
            var potentialRefs = FindFieldRefs(formulaExpression, input.TemplatedFields).ToList();

            AggregateDataTypeInfo type = typInfo?.VtsType.ToAggregateDataTypeOrNull(typInfo
                                                                                        .Mandatory) ??
                                         AggregateDataTypeInfo.NonMandatoryString;
            IEnumerable<string> inputRefs =
            typInfo == null || potentialRefs.Count <= 0
                ? (IEnumerable<string>) FindPlainRefs(formulaExpression, input.RootPath)
                : potentialRefs.Where(i => !IgnorableTrees.Contains(i.TreeName))
                    .Select(i => i.PathRes.PathRooted.ToString());
            IEnumerable<string> templateRefs =
                typInfo == null || potentialRefs.Count <= 0
                    ? Enumerable.Empty<string>()
                    : potentialRefs.Where(i => i.TreeName == "ARG")
                        .Select(i => i.PathRes.PathRooted.ToString());


            // Messages are collected only when the expression reports a critical error, and then
            // only for Error severity; otherwise the array is empty.
            string[] errors = formulaExpression.CriticalError
                ? formulaExpression.Errors
                    .Where(i => i.Severity == ExpressionError.SeverityEnum.Error)
                    .Select(i => i.Message)
                    .ToArray()
                : Array.Empty<string>();

            // The formula text returned is rewritten from the semantic tree with
            // SpaceOnCharClassChange turned off.
            return new AnalysisResult(formulaExpression.SemanticTree.Write(new WriterSettings()
                                                                           {
                                                                               SpaceOnCharClassChange = false
                                                                           }), inputRefs, templateRefs, type,
                errors);
        }

        /// <summary>
        /// Each plain path is combined onto a SchemaPath built from rootPath, and Distinct removes
        /// repeats.
        /// </summary>
        private static IEnumerable<string> FindPlainRefs(ValueExpression expression, string rootPath)
        {
            return (from item in expression.GetPlainReferencedSchemaPaths()
                    select new SchemaPath(rootPath, true).Combine(item).ToString()).Distinct();
        }

        /// <summary>
        /// Keeps only references that resolved to a target field, after the table template column
        /// has been skipped.
        /// </summary>
        private static IEnumerable<IReferencedPath> FindFieldRefs(ValueExpression expression,
            IEnumerable<TemplatedItem> templatedFields)
        {
            return from item in SkipTableTemplateColumn(expression.ReferencedPaths, templatedFields)
                   where item.PathRes.TargetField != null
                   select item;
        }

        /// <summary>
        /// If a table-column template field exists, template-tree references to its name are
        /// removed. Only the first such field is considered. Without one, references pass through
        /// unchanged.
        /// </summary>
        private static IEnumerable<IReferencedPath> SkipTableTemplateColumn(
            IEnumerable<IReferencedPath> references, IEnumerable<TemplatedItem> templatedFields)
        {
            TemplatedItem tableConst = templatedFields.FirstOrDefault(ti => ti.IsTableColumn);
            if (tableConst == null)
            {
                return references;
            }

            return references.Where(path => path.TreeName != TableAnalysis.TemplateTreeName ||
                                            path.PathRes.Target.Name != tableConst.Name);
        }

        /// <summary>
        /// Overload for name and type pairs. A null collection stays null, so no template provider
        /// is registered.
        /// </summary>
        public ValueExpression CreateValueExpression(IExpressionGroupProvider expressionProvider,
            string formula, SchemaSpec vtsStructure, string startPath,
            IEnumerable<KeyValuePair<string, AggregateDataTypeInfo>> templateFields = null)
        {
            return CreateValueExpression(expressionProvider, formula, vtsStructure, startPath,
                templateFields?.Select(p => ConvertToField(p.Key, p.Value)));
        }

        public ValueExpression CreateValueExpression(IExpressionGroupProvider expressionProvider,
            string formula, SchemaSpec vtsStructure, string startPath,
            IEnumerable<FieldSpec> templateFields = null)
        {
            ExpressionGroup expressions = new ExpressionGroup();

            // A missing schema is replaced by an empty runtime record, so an expression can still
            // be created.
            if (vtsStructure == null)
            {
                vtsStructure = new SchemaSpec(new RecordSpec(false)).SetRuntime();
            }

            RecordSpec startingPoint = vtsStructure.RootRecord;

            // A start path that does not resolve to a record, or that throws while resolving,
            // leaves the root record as the starting point.
            if (!string.IsNullOrEmpty(startPath))
            {
                SchemaPath path = new SchemaPath(startPath);
                try
                {
                    BaseSchemaObject schemaObjectRo =
                        vtsStructure.RootRecord.TryResolveElement(path);
                    startingPoint = schemaObjectRo as RecordSpec ?? startingPoint;
                }
                catch (Exception)
                {
                }
            }

            // Still at the root with "..\" in the formula: start from the first child record whose
            // name matches AggregatesName, or keep the root if none matches.
            if (startingPoint == vtsStructure.RootRecord && formula.Contains("..\\"))
            {
                startingPoint =
                    vtsStructure.RootRecord.ChildRecords.FirstOrDefault(r =>
                        AggregatesName.IsMatch(r.Name)) ?? startingPoint;
            }

            // The provider ignores its argument and always returns the chosen starting record.
            expressions.RegisterDataProvider("", _ => startingPoint);

            // Template fields form their own runtime schema under TableAnalysis.TemplateTreeName,
            // the same tree name SkipTableTemplateColumn filters on.
            if (templateFields != null)
            {
                RecordSpec templateRec = new RecordSpec();
                templateRec.Fields.AddRange(templateFields);

                SchemaSpec templateSchemaSpec = new SchemaSpec(templateRec).SetRuntime();

                expressions.RegisterDataProvider(TableAnalysis.TemplateTreeName,
                    tagged => templateSchemaSpec.RootRecord).Provider.Description =
                    Lang.FormulaAnalysisTemplateProviderDescription;
            }

            // The supplied provider fills the group only after both local providers are
            // registered.
            expressionProvider.FillExisting(expressions);

            ValueExpression expression = expressions.CreateExpression();

            return expression;
        }

        /// <summary>
        /// Throws for aggregate types with no VTS equivalent. The new field gets a localized
        /// description annotation that replaces any existing one.
        /// </summary>
        private static FieldSpec ConvertToField(string name, AggregateDataTypeInfo type)
        {
            Vts2TypeInfo info = type.FromAggregateDataTypeOrNull() ??
                                throw new Exception($"Not supported aggregate type {type}");

            return new FieldSpec
                   {
                       Name = name,
                       Mandatory = info.Mandatory,
                       Type = info.VtsType
                   }.SetAnnotation(new ADescription(Lang.FormulaAnalysisTemplatedField), overwriteExisting: true);
        }
    }
}
