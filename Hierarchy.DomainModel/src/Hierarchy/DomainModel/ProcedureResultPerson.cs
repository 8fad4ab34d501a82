/*
 * ProcedureResult for Person, adding no members of its own.
 */
namespace Hierarchy.DomainModel
{
    public class ProcedureResultPerson : ProcedureResult<Person>
    {
    }
}
