/*
 * Declares the Vip-side listing of Profile2Unit entries for one unit id.
 */
using System.Collections.Generic;
using Vip.DomainModel.ProfileToUnit;

namespace Vip.DomainModel.IRepositores
{
    public interface IProfile2UnitRepository
    {
        IList<Profile2Unit> FindByParameters(int a_unit);
    }
}
