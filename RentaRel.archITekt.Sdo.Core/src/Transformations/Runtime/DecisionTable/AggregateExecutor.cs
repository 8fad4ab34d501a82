/*
 * Declares an internal static class with no members.
 */
namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
    internal static class AggregateExecutor
    {
    }
}
