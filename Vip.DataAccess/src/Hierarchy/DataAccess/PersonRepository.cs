/*
 * Searches Person records through NHibernate criteria on the session from DataContext.Current(),
 * combining property restrictions with raw SQL fragments over the person–hierarchy link tables.
 * BuildCriteria is the shared filter builder. It always excludes removed persons and applies
 * optional id, name and primary id filters through expr's wildcard rule. It then adds zero-count
 * subqueries, the workplace IN subquery and the sort order. The paged searches build it twice,
 * once with ordering for the list and once without for a row-count projection, and run the count
 * before the list.
 */
using System.Collections.Generic;
using System.Linq;
using Hierarchy.DomainModel;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Type;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.DataAccess
{
	public class PersonRepository : IPersonRepository
	{
		#region public functions

		/// <summary>
		/// Returns every Person row with its count; unlike BuildCriteria this applies no IsRemoved
		/// filter.
		/// </summary>
		public IList<Person> FindByParameters(out int a_totalCount)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(DomainModel.Person));

			var criteria_count = DataContext.Current().Session().CreateCriteria(typeof(DomainModel.Person)).SetProjection(Projections.RowCount());
			a_totalCount = criteria_count.UniqueResult<int>();

			return criteria.List<Person>();
		}

		public IList<Person> FindByParameters(object a_id, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			var criteria = BuildCriteria(a_id, a_firstName, a_lastName, a_primaryId, a_notHierarchyId, a_notWorkPlaceHierarchyId, a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, a_strSortBy, a_bAscending);
			var criteria_count = BuildCriteria(a_id, a_firstName, a_lastName, a_primaryId, a_notHierarchyId, a_notWorkPlaceHierarchyId, a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, null, null).SetProjection(Projections.RowCount());

			// Paging is set only when both start and records have values; the count query ignores
			// it and reports the full match total.
			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteria_count.UniqueResult<int>();
			return criteria.List<Person>();

		}
		/// <summary>
		/// Works like FindByParameters with an extra Login filter that follows the same '*'
		/// wildcard rule.
		/// </summary>
		public IList<Person> FindByParametersWithLogin(object a_id, string a_login, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			var criteria = BuildCriteriaWithLogin(a_id, a_login, a_firstName, a_lastName, a_primaryId, a_notHierarchyId, a_notWorkPlaceHierarchyId, a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, a_strSortBy, a_bAscending);
			var criteria_count = BuildCriteriaWithLogin(a_id, a_login, a_firstName, a_lastName, a_primaryId, a_notHierarchyId, a_notWorkPlaceHierarchyId, a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, null, null).SetProjection(Projections.RowCount());

			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteria_count.UniqueResult<int>();
			return criteria.List<Person>();
		}

		/// <summary>
		/// Exact login match; more than one matching row makes UniqueResult throw, and none returns
		/// null.
		/// </summary>
		public Person GetPerson(string a_accountLogin)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(DomainModel.Person))
				.Add(Restrictions.Eq("Login", a_accountLogin));

			return criteria.UniqueResult<Person>();
		}

		/// <summary>
		/// Lists persons with a workplace in the given hierarchy whose unit path equals the given
		/// path or lies beneath it; IsRemoved is not filtered here.
		/// </summary>
		public IList<Person> FindInSubunits(int a_hierarchyWorkPlaceID, string a_slavePathToSearch)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(DomainModel.Person));

			BuildInWorkPlaceForPathCriteria(a_hierarchyWorkPlaceID, a_slavePathToSearch, criteria);

			return criteria.List<Person>();
		}

		#endregion

		#region private functions

		private static ICriteria BuildCriteria(object a_id, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, string a_strSortBy, bool? a_bAscending)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(DomainModel.Person));
			// Applied unconditionally, so every search through BuildCriteria skips removed
			// persons.
			criteria.Add(Restrictions.Eq("IsRemoved", false));

			// id
			if (a_id != null)
				criteria.Add(Restrictions.Eq("Id", a_id));

			// firstname
			if (!string.IsNullOrEmpty(a_firstName))
			{
				criteria.Add(expr(a_firstName, "FirstName"));
			}

			// lastname
			if (!string.IsNullOrEmpty(a_lastName))
			{
				criteria.Add(expr(a_lastName, "LastName"));
			}

			// primary id
			if (!string.IsNullOrEmpty(a_primaryId))
			{
				criteria.Add(expr(a_primaryId, "PrimaryId"));
			}

			// user not in the hierarchy
			if (a_notHierarchyId.HasValue)
			{
				// Keeps only persons with no HierarchyPersonRelation row as slave in that
				// hierarchy; this_.ACCV_ID ties the subquery to the current Person row through
				// NHibernate's root alias.
				var strNotInHierarchy = string.Format(
					@" 0 = (Select count(*) from HierarchyPersonRelation where HPR_SLAVE = this_.ACCV_ID and HPR_HIERARCHY_ID =  {0} )",
				  a_notHierarchyId); //generated sql has broken bracket, you must leave space before right bracket to have it NOT broken.

				criteria.Add(Expression.Sql(strNotInHierarchy));
			}

			// user does not work in the hierarchy
			if (a_notWorkPlaceHierarchyId.HasValue)
			{
				// Keeps only persons with no workplace whose unit relation belongs to that
				// hierarchy, joining workplace rows to their unit relations.
				var strNotInHierarchy = string.Format(
					@" 0 = (Select count(*) from HierarchyPersonWorkPlace HPWP
                        INNER JOIN HierarchyUnitRelation HUR ON HPWP.HPW_UNIT_RELATION_ID=HUR.HUR_ID
                        where HPWP.HPW_PERSON_ID = this_.ACCV_ID and HUR.HUR_HIERARCHY_ID =  {0} )",
				  a_notWorkPlaceHierarchyId); //generated sql has broken bracket, you must leave space before right bracket to have it NOT broken.

				criteria.Add(Expression.Sql(strNotInHierarchy));
			}

			// Adds the workplace IN filter only when at least one of the two workplace ids is set.
			BuildInWorkPlaceCriteria(a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, criteria);

			// set order by
			if (!string.IsNullOrEmpty(a_strSortBy))
				criteria.AddOrder(new Order(a_strSortBy, a_bAscending ?? true));
			return criteria;

		}

		private static ICriteria BuildCriteriaWithLogin(object a_id, string a_login, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, string a_strSortBy, bool? a_bAscending)
		{
			// Reuses the full filter set, ordering included, and only appends the Login
			// restriction.
			var criteria = BuildCriteria(a_id, a_firstName, a_lastName, a_primaryId, a_notHierarchyId, a_notWorkPlaceHierarchyId, a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, a_strSortBy, a_bAscending);
			// login
			if (!string.IsNullOrEmpty(a_login))
			{
				criteria.Add(expr(a_login, "Login"));
			}

			return criteria;
		}

		/// <summary>
		/// Exact PrimaryId match; if several rows match, the first of the unordered list is
		/// returned, and null if none match.
		/// </summary>
		public Person GetAccountByPrimaryId(string a_userIdent)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(DomainModel.Person));
			criteria.Add(Restrictions.Eq("PrimaryId", a_userIdent));
			var result = criteria.List<Person>().FirstOrDefault();
			if (result != null)
				return result;

			return null;
		}

		/// <summary>
		/// Same lookup by SecondaryId: first match or null.
		/// </summary>
		public Person GetAccountBySecondaryId(string a_secondaryId)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(DomainModel.Person));
			criteria.Add(Restrictions.Eq("SecondaryId", a_secondaryId));
			var result = criteria.List<Person>().FirstOrDefault();
			if (result != null)
				return result;

			return null;
		}

		/// <summary>
		/// Exact Name match, returning the first row or null, without the uniqueness check that
		/// GetPerson makes.
		/// </summary>
		public Person GetByName(string a_name)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(Person))
				.Add(Restrictions.Eq("Name", a_name));

			return criteria.List<Person>().FirstOrDefault();
		}

		private static void BuildInWorkPlaceCriteria(int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, ICriteria criteria)
		{
			// The subquery text is built in pieces. The prefix ends at WHERE, each given id
			// appends a condition, and the closing bracket is added only if a condition was
			// appended. Example: hierarchy 3 and slave unit 7 give "... WHERE HUR_HIERARCHY_ID=3
			// AND  HUR_SLAVE=7)".
			var strInHierarchyWorkPlace = " ACCV_ID in (SELECT HPW_PERSON_ID FROM HierarchyPersonWorkPlace INNER JOIN HierarchyUnitRelation" +
										  "\r\n                              ON HPW_UNIT_RELATION_ID=HUR_ID WHERE ";

			if (a_inHierarchyWorkPlaceID.HasValue)
			{
				strInHierarchyWorkPlace += string.Format("HUR_HIERARCHY_ID={0} ", a_inHierarchyWorkPlaceID);
			}

			if (a_inSlaveUnitWorkPlaceID.HasValue)
			{
				// AND is needed only when the hierarchy condition comes before this one.
				if (a_inHierarchyWorkPlaceID.HasValue)
					strInHierarchyWorkPlace += "AND ";

				strInHierarchyWorkPlace += string.Format(" HUR_SLAVE={0}", a_inSlaveUnitWorkPlaceID);
			}

			if (a_inHierarchyWorkPlaceID.HasValue || a_inSlaveUnitWorkPlaceID.HasValue)
			{
				strInHierarchyWorkPlace += ")";
				criteria.Add(Expression.Sql(strInHierarchyWorkPlace));
			}
		}

		private static void BuildInWorkPlaceForPathCriteria(int a_inHierarchyWorkPlaceID, string a_slavePathToSearch, ICriteria criteria)
		{
			// The hierarchy id is formatted into the text, while the path is bound twice as a
			// string through the ? placeholders. For path "1|4", the first LIKE matches
			// descendants such as "1|4|9" via "1|4|%", and the second matches "1|4" itself.
			var strInHierarchyWorkPlace = string.Format(" ACCV_ID in (SELECT HPW_PERSON_ID FROM HierarchyPersonWorkPlace INNER JOIN HierarchyUnitRelation" +
										  "\r\n                              ON HPW_UNIT_RELATION_ID=HUR_ID WHERE HUR_HIERARCHY_ID={0} AND " +
										  "\r\n            (HUR_PATH LIKE ? + '|%' OR HUR_PATH LIKE ?))", a_inHierarchyWorkPlaceID);
			criteria.Add(Expression.Sql(strInHierarchyWorkPlace,
				new object[] { a_slavePathToSearch, a_slavePathToSearch },
				new IType[] { NHibernateUtil.String, NHibernateUtil.String }));
		}

		/// <summary>
		/// Turns a user value into a restriction: any '*' makes it a LIKE with '%' in its place,
		/// e.g. "Sm*th" becomes LIKE "Sm%th"; otherwise it is an exact Eq.
		/// </summary>
		private static ICriterion expr(string a_param, string a_property)
		{
			if (a_param.Contains("*"))
				return Restrictions.Like(a_property, a_param.Replace('*', '%'));
			
            return Restrictions.Eq(a_property, a_param);
		}

		#endregion
	}
}
