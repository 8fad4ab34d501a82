/*
 * Queries and maintains hierarchy relation entities of any mapped type T through the session from
 * DataContext.Current(), matching on the Hierarchy, Master and Slave associations by their Ids.
 * Lookups return either a single relation via UniqueResult or lists of relations. UpdatePath
 * instead runs a named update query on a session the caller supplies.
 */
using System.Collections.Generic;
using Hierarchy.DataAccess.Repositories;
using Hierarchy.DomainModel;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.DataAccess
{
	public class RelationRepository : IRelationRepository
	{
		/// <summary>
		/// Loads every relation of the hierarchy and asks the session to delete each one; the
		/// result is true whether or not any rows existed.
		/// </summary>
		public bool DeleteByHierarchy<T>(int a_hierarchyId)
		{
			var collection = DataContext.Current().Session().CreateCriteria(typeof(T)).Add(Restrictions.Eq("Hierarchy.Id", a_hierarchyId)).List<T>();
			foreach (var r in collection)
				DataContext.Current().Session().Delete(r);

			return true;
		}

		public T FindByParameters<T>(int a_hierarchy, int a_slave, bool? a_withSubhierarchy)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));
			criteria.Add(Restrictions.Eq("Hierarchy.Id", a_hierarchy));

			// Joins the relation's Slave (S) to its Roots (R) and matches R.Slave.Id, so the
			// relation is found through a root entry of its slave instead of its own Slave id.
			if (a_withSubhierarchy.HasValue && a_withSubhierarchy.Value)
			{
				criteria.CreateCriteria("Slave", "S", JoinType.InnerJoin)
					.CreateCriteria("S.Roots", "R")
					.Add(Restrictions.Eq("R.Slave.Id", a_slave));
			}
			else
			{
				criteria.Add(Restrictions.Eq("Slave.Id", a_slave));
			}

			return criteria.UniqueResult<T>();
		}

		public T FindByParameters<T>(int a_hierarchy, int? a_master, int a_slave)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));
			criteria.Add(Restrictions.Eq("Hierarchy.Id", a_hierarchy));
			criteria.Add(Restrictions.Eq("Slave.Id", a_slave));
			if (a_master.HasValue)
			{
				criteria.Add(Restrictions.Eq("Master.Id", a_master));
			}
			else
			{
				// A null master matches only relations without a master; it does not mean the
				// master is ignored.
				criteria.Add(Restrictions.IsNull("Master.Id"));
			}

			return criteria.UniqueResult<T>();
		}
		public IEnumerable<T> FindByParameters<T>(out int a_nCount)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));
			var criteriaCount = DataContext.Current().Session().CreateCriteria(typeof(T))
				.SetProjection(Projections.RowCount());

			a_nCount = criteriaCount.UniqueResult<int>();

			return criteria.List<T>();
		}

		public IEnumerable<T> FindByParameters<T>(int a_unit_id)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));
			// Matches relations where the unit is on either side, slave or master.
			criteria.Add(Restrictions.Or(Restrictions.Eq("Slave.Id", a_unit_id), Restrictions.Eq("Master.Id", a_unit_id)));
			return criteria.List<T>();
		}

		public IEnumerable<T> FindMasterByParameters<T>(int a_unit_id)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));
			criteria.Add(Restrictions.Eq("Master.Id", a_unit_id));
			return criteria.List<T>();
		}

		public IEnumerable<T> FindSlaveByParameters<T>(int a_unit_id)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));
			criteria.Add(Restrictions.Eq("Slave.Id", a_unit_id));
			return criteria.List<T>();
		}

		public void UpdatePath<T>(int a_slaveId, int a_hierarchyId, ISession a_session)
		{
			var type = typeof(T);
			string strCommandName = null;

			// Only Relation<Person> and Relation<Unit> map to a named query; for any other T the
			// command stays null and nothing runs.
			if (type == typeof(Relation<Person>))
				strCommandName = "UpdatePersonHierarchyPaths";
			else if (type == typeof(Relation<Unit>))
				strCommandName = "UpdateUnitHierarchyPaths";

			if (!string.IsNullOrEmpty(strCommandName))
			{
				// Runs the named query as a bulk update, passing the slave id as ROOT_ID together
				// with the hierarchy id.
				var query = a_session.GetNamedQuery(strCommandName);
				query.SetInt32("ROOT_ID", a_slaveId);
				query.SetInt32("HIERARCHY_ID", a_hierarchyId);

				query.ExecuteUpdate();
			}
		}
	}
}
