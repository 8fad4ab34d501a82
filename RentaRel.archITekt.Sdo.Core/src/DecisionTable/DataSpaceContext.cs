/*
 * Bundles a schema spec with an expression group provider so both travel together.
 */
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public class DataSpaceContext
    {
        public SchemaSpec SchemaSpec { get; set; }
        public IExpressionGroupProvider ExpressionProvider { get; set; }
    }
}
