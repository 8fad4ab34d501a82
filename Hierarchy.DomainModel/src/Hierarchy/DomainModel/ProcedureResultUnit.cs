/*
 * ProcedureResult for Unit, adding no members of its own.
 */
namespace Hierarchy.DomainModel
{
    public class ProcedureResultUnit : ProcedureResult<Unit>
    {
    }
}
