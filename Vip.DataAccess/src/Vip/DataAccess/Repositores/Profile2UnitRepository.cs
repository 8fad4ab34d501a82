/*
 * Lists the profile-to-unit links whose Unit id equals the given value, using a criteria query on
 * the current DataContext session.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;
using Vip.DomainModel.IRepositores;
using Vip.DomainModel.ProfileToUnit;

namespace Vip.DataAccess.Repositores
{
    public class Profile2UnitRepository : IProfile2UnitRepository
    {
        public IList<Profile2Unit> FindByParameters(int a_unit)
        {
            return BuildCriteria(a_unit).List<Profile2Unit>();
        }

        private static ICriteria BuildCriteria(int a_unit)
        {
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Profile2Unit));
            criteria.Add(Restrictions.Eq("Unit.Id", a_unit));
            return criteria;
        }
    }
}
