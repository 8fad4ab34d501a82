/*
 * Queries Unit entities through NHibernate criteria on the current DataContext session. The
 * filtered FindByParameters and FindSlavesByParameters both go through Find; one excludes a single
 * unit id, the other keeps only units merged into a master. Find builds identical criteria twice
 * from BuildCriteria, once for the sorted, paged rows and once for the total row count, so the
 * count ignores sorting and paging. The parameterless overload counts and lists every unit.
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
	/// Repository for organisational units of the hierarchy module. Most filters are criteria; the
	/// hierarchy filters are SQL fragments on the HierarchyUnitRelation table.
	/// </summary>
	public class UnitRepository : AbstractRepository<Unit>, IUnitRepository
	{
		#region IUnitRepository Members

		public IList<Unit> FindByParameters(int? a_excludedID, string a_name, string a_primayId, string a_secondaryId, Guid? a_uniqeeId, string a_city, string a_street, Guid? a_type,
			bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			// a_masterID is passed as null here, so merge state is not filtered. a_excludedID
			// drops only that one unit.
			return Find(a_excludedID, null, a_name, a_primayId, a_secondaryId, a_uniqeeId, a_city, a_street, a_type, a_active, a_publish, a_notHierarchyId, a_isInHierarchy,
				a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount);
		}

		public IList<Unit> FindByParameters(out int a_totalCount)
		{
			// Two queries run on the same session: a row count, and a list of all units with no
			// filter, order or paging.
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(Unit));
			a_totalCount = DataContext.Current().Session().CreateCriteria(typeof(Unit)).SetProjection(Projections.RowCount()).UniqueResult<int>();

			return criteria.List<Unit>();
		}

		/// <summary>
		/// Units merged into the given master unit (MasterUnitAfterMerge), with the same filters
		/// as FindByParameters.
		/// </summary>
		public IList<Unit> FindSlavesByParameters(int? a_masterID, string a_name, string a_primayId, string a_secondaryId, Guid? a_uniqeeId, string a_city, string a_street, Guid? a_type,
			bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			return Find(null, a_masterID, a_name, a_primayId, a_secondaryId, a_uniqeeId, a_city, a_street, a_type, a_active, a_publish, a_notHierarchyId, a_isInHierarchy,
				a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount);
		}

		#endregion

		#region Helper methods

		private static IList<Unit> Find(int? a_excludedID, int? a_masterID, string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type,
			bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			var criteria = BuildCriteria(a_excludedID, a_masterID, a_name, a_primaryId, a_secondaryId, a_uniqueId, a_city, a_street, a_type, a_active, a_publish, a_notHierarchyId, a_isInHierarchy);
			// BuildCriteria is called a second time because SetProjection changes the criteria
			// object it is given. A separate instance keeps RowCount off the list query and keeps
			// order and paging off the count.
			var criteriaCount = BuildCriteria(a_excludedID, a_masterID, a_name, a_primaryId, a_secondaryId, a_uniqueId, a_city, a_street, a_type, a_active, a_publish, a_notHierarchyId, a_isInHierarchy)
				.SetProjection(Projections.RowCount());

			// a_strSortBy names a Unit property. A null a_bAscending sorts ascending.
			if (!string.IsNullOrEmpty(a_strSortBy))
				criteria.AddOrder(new Order(a_strSortBy, a_bAscending ?? true));

			// Paging applies only when both values are given, and a_start is a zero-based offset.
			// Example: start 20 with records 10 returns rows 21 to 30 of the sorted result.
			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			// a_totalCount is the number of all matching rows, not the size of the returned page.
			a_totalCount = criteriaCount.UniqueResult<int>();
			return criteria.List<Unit>();
		}

		/// <summary>
		/// Each filter is added only when its argument has a value. The SQL fragments refer to
		/// this_.HU_ID, the alias NHibernate gives the root entity.
		/// </summary>
		private static ICriteria BuildCriteria(int? a_excludedID, int? a_masterID, string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type,
			bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(Unit));

			// A null or empty string adds no filter, so calling with all filters null returns
			// every unit.
			if (!string.IsNullOrEmpty(a_name))
				criteria.Add(Expr(a_name, "Name"));
			if (!string.IsNullOrEmpty(a_primaryId))
				criteria.Add(Expr(a_primaryId, "PrimaryId"));
			if (!string.IsNullOrEmpty(a_secondaryId))
				criteria.Add(Expr(a_secondaryId, "SecondaryId"));
			if (a_uniqueId.HasValue)
				criteria.Add(Restrictions.Eq("UniqueId", a_uniqueId.Value));
			if (!string.IsNullOrEmpty(a_city))
				criteria.Add(Expr(a_city, "Address.City"));
			if (!string.IsNullOrEmpty(a_street))
				criteria.Add(Expr(a_street, "Address.Street"));
			if (a_type.HasValue)
				criteria.Add(Restrictions.Eq("UnitType.Id", a_type.Value));

			// false also matches NULL, as in the hierarchy lookups.
			if (a_active.HasValue)
				criteria.Add(a_active.Value ? (ICriterion)Restrictions.Eq("Active", true) : Restrictions.Or(Restrictions.Eq("Active", false), Restrictions.IsNull("Active")));
			if (a_publish.HasValue)
				criteria.Add(a_publish.Value ? (ICriterion)Restrictions.Eq("Published", true) : Restrictions.Or(Restrictions.Eq("Published", false), Restrictions.IsNull("Published")));

			// Excludes units that appear as HUR_SLAVE in hierarchy a_notHierarchyId. The id is
			// bound to the ? parameter as Int32.
			if (a_notHierarchyId.HasValue)
				criteria.Add(Expression.Sql(" 0 = (select count(*) from HierarchyUnitRelation where HUR_SLAVE = this_.HU_ID and HUR_HIERARCHY_ID = ?)", a_notHierarchyId.Value, NHibernate.NHibernateUtil.Int32));

			// true keeps units that are a slave in at least one hierarchy, and false keeps units
			// that are in none. No hierarchy id is involved in this filter.
			if (a_isInHierarchy.HasValue)
				criteria.Add(Expression.Sql(a_isInHierarchy.Value
					? " 0 < (select count(*) from HierarchyUnitRelation where HUR_SLAVE = this_.HU_ID)"
					: " 0 = (select count(*) from HierarchyUnitRelation where HUR_SLAVE = this_.HU_ID)"));

			if (a_excludedID.HasValue)
				criteria.Add(Restrictions.Not(Restrictions.Eq("Id", a_excludedID.Value)));

			// Compares the MasterUnitAfterMerge property with the master's int id.
			if (a_masterID.HasValue)
				criteria.Add(Restrictions.Eq("MasterUnitAfterMerge", a_masterID.Value));

			return criteria;
		}

		/// <summary>
		/// A '*' in the value turns the exact match into a LIKE with '*' as the wildcard.
		/// </summary>
		private static ICriterion Expr(string a_param, string a_property)
		{
			// Example: "War*" becomes LIKE "War%", matching values that start with War. Once a '*'
			// is present, any '%' or '_' already in the value also acts as a LIKE wildcard;
			// without a '*' the value is matched literally by Eq.
			if (a_param.Contains("*"))
				return Restrictions.Like(a_property, a_param.Replace('*', '%'));

			return Restrictions.Eq(a_property, a_param);
		}

		#endregion
	}
}
