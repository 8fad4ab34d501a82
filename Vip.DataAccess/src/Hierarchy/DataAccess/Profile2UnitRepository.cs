/*
 * Loads the Profile2Unit rows attached to one unit. BuildCriteria creates a criteria on the
 * current DataContext session filtered by the Unit association's Id, and FindByParameters runs it
 * and returns every match, possibly an empty list.
 */
using Hierarchy.DataAccess.Repositories;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using System.Collections.Generic;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.DataAccess
{
	public class Profile2UnitRepository : IProfile2UnitRepository
	{
		public IList<Profile2Unit> FindByParameters(int a_unit)
		{
			var criteria = BuildCriteria(a_unit);
			return criteria.List<Profile2Unit>();
		}

		private static ICriteria BuildCriteria(int a_unit)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(Profile2Unit));
			criteria.Add(Restrictions.Eq("Unit.Id", a_unit));
			return criteria;
		}
	}
}
