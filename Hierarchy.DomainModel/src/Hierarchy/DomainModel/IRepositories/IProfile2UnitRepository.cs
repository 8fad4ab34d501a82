/*
 * Declares listing profile-to-unit bindings for one unit id.
 */
using System.Collections.Generic;

namespace Hierarchy.DomainModel.IRepositories
{
    public interface IProfile2UnitRepository
    {
        IList<Profile2Unit> FindByParameters(int a_unit);
    }
}
