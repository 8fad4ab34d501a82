/*
 * Compiles a decision-table formula into per-thread evaluators. BuildRuntime builds a frozen
 * template schema from the templating context. It registers the input schema as the unnamed data
 * provider and the template schema under the template tree name, then parses and compiles the
 * formula once. Each call to the returned factory creates its own group runner and template
 * record, fills in the template key values, and yields a delegate. That delegate copies templated
 * aggregate values from the input into the template record before evaluating the formula against
 * the input.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data.Types;
using VTS2.Base.Expression;
using VTS2.Base.Utilities;
using static RentaRel.archITekt.Sdo.Core.DataSpaces.VtsTypes;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable;

public class SdoFormulaException : Exception
{
    public SdoFormulaException(string message) : base(message)
    {
    }
}

internal static class FormulaRunner
{
    /// <summary>
    /// A ThreadFactory builds a ThreadRunner with its own expression runner and template record, so
    /// separate factory calls share no mutable state.
    /// </summary>
    public delegate ThreadRunner ThreadFactory();

    public delegate object ThreadRunner(DataRecord input);

    private delegate void TemplateTreeApplicator(DataRecord data, DataRecord template);

    public static AggregateFormulaRuntime BuildRuntime(FormulaRunnerParameters parameters)
    {
        RecordSpec inputSchema = parameters.InputSchema;
        ISdoExecutionHost host = parameters.ExecutionHost;
        FormulaTemplatingContext templatingContext = parameters.TemplatingContext;

        // The template schema must be built first: it validates that every instantiated field
        // exists, which the applicator's unchecked index lookups depend on.
        RecordSpec tplSchema = BuildTemplateRecord(templatingContext, inputSchema);
        TemplateTreeApplicator tplApplicator = BuildTemplateApplicator(tplSchema, inputSchema, templatingContext);

        ExpressionGroup group = new ExpressionGroup();

        host.Expressions.FillExisting(group);
        group.RegisterDataProvider(string.Empty, _ => inputSchema);

        ExprGroupDataProviderRegistration tt = group.RegisterDataProvider(TableAnalysis.TemplateTreeName, _ => tplSchema);

        ValueExpression expr = group.CreateExpression();
        expr.Parse(parameters.Formula);
        // Errors are only checked after schema evaluation; any critical error aborts with the
        // formula text and each message on its own line.
        Vts2TypeInfo formulaReturnType = expr.EvalSchema(true, true);
        if (expr.CriticalError)
        {
            throw new SdoFormulaException("Formula parsing errors '" + parameters.Formula + "':" + string.Join(Environment.NewLine, expr.Errors.Select(e => e.Message)) + ".");
        }
        expr.Compile();

        AggregateDataTypeInfo returnType = formulaReturnType.ToAggregateDataType();

        return new AggregateFormulaRuntime
        {
            Factory = () =>
            {
                ExpressionGroupRunner runner = group.CreateGroupRunner(host);
                ValueExpressionRunner exprRunner = expr.CreateRunner(runner);

                // Template key values are fixed per runner, while aggregate slots are overwritten
                // on every evaluation.
                DataRecord templateRecord = new DataRecord(tplSchema);
                foreach (TemplatedKeyInstance field in templatingContext.TemplateFields)
                {
                    templateRecord[field.TemplateName] = field.TemplateValue;
                }

                // The template tree provider reads this same record instance, which the thread
                // runner later mutates in place.
                runner.ReLoadTreeData(tt, templateRecord);

                ThreadRunner threadRunner = input =>
                {
                    // Template values must be refreshed from the current input before evaluation,
                    // or the formula would see the previous record's values.
                    tplApplicator.Invoke(input, templateRecord);
                    return exprRunner.EvalData(input);
                };
                return threadRunner;
            },
            ResultType = returnType
        };
    }

    private static RecordSpec BuildTemplateRecord(FormulaTemplatingContext context, RecordSpec inputSchema)
    {
        RecordSpec templateSchema = new RecordSpec();
        // Each template aggregate gets a field typed and marked mandatory from its aggregate type.
        // The matching input field must exist and have a compatible type, otherwise an
        // SdoFormulaException is thrown.
        foreach (TemplateAggregateInstance aggregate in context.TemplateAggregates)
        {
            FieldSpec newField = new FieldSpec
            {
                Name = aggregate.TemplateName,
                Type = aggregate.Type.Type.FromAggregateDataType(),
                Mandatory = aggregate.Type.Mandatory
            };
            templateSchema.Fields.Add(newField);

            FieldSpec? instantiatedField = inputSchema.Fields[aggregate.InstantiatedName];
            if (instantiatedField == null)
            {
                throw new SdoFormulaException($"Output schema field {aggregate.InstantiatedName} built from a template {aggregate.TemplateName} is missing.");
            }

            (bool compatible, string message) = instantiatedField.CheckTypeCompatibility(aggregate.Type.FromAggregateDataType());
            if (!compatible)
            {
                throw new SdoFormulaException(message);
            }
        }

        // Key fields are added after the aggregate fields, so they take the later indexes.
        foreach (TemplatedKeyInstance field in context.TemplateFields)
        {
            FieldSpec newField = new FieldSpec
            {
                Name = field.TemplateName,
                Type = field.DataType.Type.FromAggregateDataType(),
                Mandatory = field.DataType.Mandatory
            };
            templateSchema.Fields.Add(newField);
        }

        return templateSchema.Freeze();
    }

    private static TemplateTreeApplicator BuildTemplateApplicator(RecordSpec templateSchema, RecordSpec inputSchema, FormulaTemplatingContext tplContext)
    {
        // With no template aggregates there is nothing to copy, so a no-op applicator is returned.
        if (tplContext.TemplateAggregates.Count < 1)
        {
            return (_, _) => { };
        }

        // Field indexes are resolved once here, so each evaluation copies by index without name
        // lookups.
        var executionPlan = tplContext.TemplateAggregates.Select(i =>
        {
            int dataIdx = inputSchema.Fields[i.InstantiatedName].Idx;
            int templateIdx = templateSchema.Fields[i.TemplateName].Idx;
            return new { DataIndex = dataIdx, TemplateIndex = templateIdx };
        }).ToList();

        return (data, template) =>
        {
            foreach (var planItem in executionPlan)
            {
                // For example, template "T1" instantiated as input field "Amount" at input index 3
                // and template index 0 gives template[0] = data[3].
                template[planItem.TemplateIndex] = data[planItem.DataIndex];
            }
        };
    }
}

/// <summary>
/// Output of BuildRuntime: the per-thread evaluator factory and the formula's result type as an
/// aggregate data type.
/// </summary>
internal class AggregateFormulaRuntime
{
    public FormulaRunner.ThreadFactory Factory { get; set; } = null!;
    public AggregateDataTypeInfo ResultType { get; set; }
}

internal class FormulaRunnerParameters
{
    public string Formula { get; set; } = null!;
    public RecordSpec InputSchema { get; set; } = null!;
    public ISdoExecutionHost ExecutionHost { get; set; } = null!;
    /// <summary>
    /// Defaults to the empty templating context, which adds no template fields and gives a no-op
    /// applicator.
    /// </summary>
    public FormulaTemplatingContext TemplatingContext { get; set; } = FormulaTemplatingContext.Empty;
}
