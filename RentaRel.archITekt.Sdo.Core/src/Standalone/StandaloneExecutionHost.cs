using VTS2.Base.Expression.CustomCode;
using System;

namespace RentaRel.archITekt.Sdo.Core.Standalone;

/// <summary>
/// This is the executions host implementation outside of archITekt in our tests,
/// as well as the optominzation stage in our closed repos.
/// </summary>
public class StandaloneExecutionHost : ISdoExecutionHost, IExpressionGroupProvider
{
    /// <summary>
    /// This host serves as its own expression provider.
    /// </summary>
    public IExpressionGroupProvider Expressions => this;

    public void FillExisting(VTS2.Base.Expression.ExpressionGroup group)
    {
        // It doesn't really matter what namespace we put them under,
        // as this is only used at runtime. This is the default namespace for our tests
        // and the optimizer stage.
        group.RegisterFunctionProvider("",
            new VtsFunctionProvider(typeof(CommonArithOperators), new CommonArithOperators()),
            (_, _) => new CommonArithOperators());

        group.RegisterFunctionProvider("",
            new VtsFunctionProvider(typeof(CommonAggregationOperators), CommonAggregationOperators.I),
            (_, _) => CommonAggregationOperators.I);

        group.RegisterFunctionProvider("",
            new VtsFunctionProvider(typeof(CommonRecordOperators), CommonRecordOperators.I),
            (_, _) => CommonRecordOperators.I);
    }

    /// <summary>
    /// No services are offered; every lookup returns null.
    /// </summary>
    public object? GetService(Type serviceType) => null;
}
