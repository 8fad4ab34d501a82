/*
 * Queries UnitType entities with NHibernate criteria on the current DataContext session. The
 * filtered FindByParameters builds one criteria for the sorted, paged list and a second, identical
 * one for the total count of matches. The parameterless overload counts and lists all types with
 * two separate queries.
 */
using System;
using System.Collections.Generic;
using Hierarchy.DataAccess.Repositories;
using Hierarchy.DomainModel;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.DataAccess
{
	/// <summary>
	/// Repository for unit types; a_id is the type's Guid (or its text).
	/// </summary>
	public class UnitTypeRepository : AbstractRepository<UnitType>, IUnitTypeRepository
	{
		#region IUnitTypeRepository Members

		/// <summary>
		/// A null a_bAscending sorts ascending. Paging applies only when both a_start and a_records
		/// are set, and a_start is a zero-based offset.
		/// </summary>
		public IList<UnitType> FindByParameters(object a_id, string a_name, string a_symbol, bool? a_published, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			var criteria = BuildCriteria(a_id, a_name, a_symbol, a_published);
			var criteriaCount = BuildCriteria(a_id, a_name, a_symbol, a_published).SetProjection(Projections.RowCount());

			if (!string.IsNullOrEmpty(a_strSortBy))
				criteria.AddOrder(new Order(a_strSortBy, a_bAscending ?? true));

			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteriaCount.UniqueResult<int>();
			return criteria.List<UnitType>();
		}

		public IList<UnitType> FindByParameters(out int a_totalCount)
		{
			a_totalCount = DataContext.Current().Session().CreateCriteria(typeof(UnitType)).SetProjection(Projections.RowCount()).UniqueResult<int>();
			return DataContext.Current().Session().CreateCriteria(typeof(UnitType)).List<UnitType>();
		}

		#endregion

		#region Helper methods

		private static ICriteria BuildCriteria(object a_id, string a_name, string a_symbol, bool? a_published)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(UnitType));

			if (a_id != null)
				criteria.Add(Restrictions.Eq("Id", a_id is Guid ? a_id : new Guid(a_id.ToString())));
			if (!string.IsNullOrEmpty(a_name))
				criteria.Add(Expr(a_name, "Name"));
			if (!string.IsNullOrEmpty(a_symbol))
				criteria.Add(Expr(a_symbol, "Symbol"));
			// false also matches rows whose Published is NULL.
			if (a_published.HasValue)
				criteria.Add(a_published.Value ? (ICriterion)Restrictions.Eq("Published", true) : Restrictions.Or(Restrictions.Eq("Published", false), Restrictions.IsNull("Published")));

			return criteria;
		}

		private static ICriterion Expr(string a_param, string a_property)
		{
			// Example: "Adm*" becomes LIKE "Adm%". Without a '*' the value must match exactly.
			if (a_param.Contains("*"))
				return Restrictions.Like(a_property, a_param.Replace('*', '%'));

			return Restrictions.Eq(a_property, a_param);
		}

		#endregion
	}
}
