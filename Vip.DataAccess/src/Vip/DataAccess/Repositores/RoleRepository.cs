using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Transform;
using System.Collections;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;
using Vip.DomainModel.Role;
using Vip.DomainModel.IRepositores;
using Vip.DataAccess.Utils;
using RentaRel.Framework.Environment;

namespace Vip.DataAccess.Repositores
{
    /// <summary>
    /// class RoleRepository implements DB dependent queries for Role management in application
    /// </summary>
    public class RoleRepository : IRoleRepository
    {
        #region Implementation of IRoleRepository

        /// <summary>
		/// Find all roles by name and symbol
		/// </summary>
        /// <param name="a_name">role name</param>
        /// <param name="a_symbol">role symbol</param>
		/// <param name="a_activity">role activity</param>
		/// <param name="a_isGroup">flag, if we want to find group</param>
		/// <param name="a_filterByApps">filter result by roles applications</param>
		/// <param name="a_start">start page, null for all</param>
		/// <param name="a_records">number of records</param>
		/// <param name="a_strSortBy">sortby string</param>
		/// <param name="a_bAscending">if true ascending</param>
		/// <param name="a_allItemCount">Return all roles corespoding criteria</param>
		/// <returns>A list of Roles</returns>
        public IList<Role> Find(string a_name, string a_symbol, bool? a_activity, 
            bool? a_isGroup, int[] a_filterByApps, int? a_start, 
            int? a_records, string a_strSortBy, bool? a_bAscending, out int a_allItemCount)
        {
            ICriteria result = BuildCriteria(a_name, a_symbol, a_activity,
                a_isGroup, a_filterByApps);

            // The count runs on its own copy of the criteria, so paging and ordering never touch
            // it and it always gives the total matching rows. Any filter added to BuildCriteria
            // reaches both queries.
            ICriteria countRolesQuery =
                BuildCriteria(a_name, a_symbol, a_activity,
                    a_isGroup, a_filterByApps).SetProjection(Projections.RowCount());

            // Paging applies only when both start and records are given. If either is null, all
            // matching rows are returned.
            if (a_start != null && a_records != null)
            {
                // SetFirstResult takes a row offset, so a_start is the index of the first row, not
                // a page number.
                result.SetFirstResult((int)a_start);
                result.SetMaxResults((int)a_records);
            }
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                // The sort property name goes to NHibernate as given and must name a Role
                // property. A null direction means ascending.
                result.AddOrder(new Order(a_strSortBy, a_bAscending != null ? (bool)a_bAscending : true));
            }

            // The count and the list are two separate database queries. Rows changed between them
            // can make the total differ from what the pages show.
            a_allItemCount = countRolesQuery.UniqueResult<int>();

            return result.List<Role>();
        }

        ///<summary>
        /// Method returns a list of Roles those don't belong to the passed application.
        ///</summary>
        /// <param name="a_appId">application ID</param>
        /// <param name="a_start">start page</param>
        /// <param name="a_records">number of records</param>
        /// <param name="a_strSortBy">order by</param>
        /// <param name="a_bAscending">true if ascending order</param>
        /// <param name="a_allItemCount">All items corespoding criteria</param>
        /// <returns>Return list of Roles those doesn't belong to the passed application</returns>
        public IList<Role> GetUnactivedInApplications(int a_appId, int? a_start, 
            string a_strSortBy, bool? a_bAscending, int? a_records, out int a_allItemCount)
        {
            ICriteria result = BuildCriteriaGetUnactivedInApplications(a_appId);

            ICriteria countRolesQuery =
                BuildCriteriaGetUnactivedInApplications(a_appId).SetProjection(Projections.RowCount());

            // Paging applies only when both start and records are set. Otherwise the whole list is
            // returned.
            if (a_start != null && a_records != null)
            {
                result.SetFirstResult((int)a_start);
                result.SetMaxResults((int)a_records);
            }
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                // A null direction sorts ascending. The sort string must name one of the projected
                // aliases.
                result.AddOrder(new Order(a_strSortBy, a_bAscending != null ? (bool)a_bAscending : true));
            }

            // The total comes from its own copy of the criteria, so paging does not limit it.
            a_allItemCount = countRolesQuery.UniqueResult<int>();
            
            return result.List<Role>();
        }

        ///<summary>
        /// Method returns a list of Roles those actived in the passed application.
        ///</summary>
        /// <param name="a_appId">application ID</param>
        /// <param name="a_start">start page</param>
        /// <param name="a_records">number of records</param>
        /// <param name="a_strSortBy">order by</param>
        /// <param name="a_bAscending">true if ascending order</param>
        /// <param name="a_allItemCount">All items corespoding criteria</param>
        /// <returns>Return list of Roles those belong to the passed application</returns>
        public IList<Role> GetActivedInApplication(int a_appId, 
               int? a_start, string a_strSortBy, bool? a_bAscending, int? a_records, out int a_allItemCount)
        {
            ICriteria result = BuildCriteriaGetActivedInApplication(a_appId);

            ICriteria countRolesQuery =
                BuildCriteriaGetActivedInApplication(a_appId).SetProjection(Projections.RowCount());

            // Without both start and records, no paging is applied.
            if (a_start != null && a_records != null)
            {
                result.SetFirstResult((int)a_start);
                result.SetMaxResults((int)a_records);
            }
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                // The sort string must match a projected alias. A null direction means ascending.
                result.AddOrder(new Order(a_strSortBy, a_bAscending != null ? (bool)a_bAscending : true));
            }

            a_allItemCount = countRolesQuery.UniqueResult<int>();

            return result.List<Role>();
        }

        /// <summary>
        /// Method returns a list of roles those are actived in the passed Profile
        /// </summary>
        /// <param name="a_profId">profile ID</param>
        /// <param name="a_start">start page</param>
        /// <param name="a_strSortBy">Sort by</param>
        /// <param name="a_bAscending">If true acscending</param>
        /// <param name="a_records">Records</param>
        /// <param name="a_allItemCount">All items founded in Criteria</param>
        /// <returns>Returns a list of roles those are actived in the passed Profile</returns>
        public IList<Role> GetActivedInProfile(int a_profId, int? a_start, 
            string a_strSortBy, bool? a_bAscending, int? a_records, out int a_allItemCount)
        {
            ICriteria result = BuildCriteriaGetActivedInProfile(a_profId);

            ICriteria countRolesQuery =
                BuildCriteriaGetActivedInProfile(a_profId).SetProjection(Projections.RowCount());

            // Paging needs both start and records. Otherwise all rows are returned.
            if (a_start != null && a_records != null)
            {
                result.SetFirstResult((int)a_start);
                result.SetMaxResults((int)a_records);
            }
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                // A null direction defaults to ascending.
                result.AddOrder(new Order(a_strSortBy, a_bAscending != null ? (bool)a_bAscending : true));
            }

            a_allItemCount = countRolesQuery.UniqueResult<int>();

            return result.List<Role>();
        }

        ///<summary>
        /// Method returns a list of Roles those are not actived in a Profile.
        ///</summary>
        /// <param name="a_appId">application ID</param>
        /// <param name="a_profId">Profile Id</param>
        /// <param name="a_start">start page</param>
        /// <param name="a_records">number of records</param>
        /// <param name="a_strSortBy">order by</param>
        /// <param name="a_bAscending">true if ascending order</param>
        /// <param name="a_allItemCount">All items corespoding criteria</param>
        /// <returns>Return list of Roles those are not actived in a Profile</returns>
        public IList<Role> GetUnactivedInProfile(int a_appId, int a_profId, int? a_start,
            string a_strSortBy, bool? a_bAscending, int? a_records, out int a_allItemCount)
        {
            ICriteria result = BuildCriteriaGetUnactivedInProfile(a_appId, a_profId);

            ICriteria countRolesQuery =
                BuildCriteriaGetUnactivedInProfile(a_appId, a_profId).SetProjection(Projections.RowCount());

            // Paging needs both values. Otherwise all rows are returned.
            if (a_start != null && a_records != null)
            {
                result.SetFirstResult((int)a_start);
                result.SetMaxResults((int)a_records);
            }
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                result.AddOrder(new Order(a_strSortBy, a_bAscending != null ? (bool)a_bAscending : true));
            }

            a_allItemCount = countRolesQuery.UniqueResult<int>();

            return result.List<Role>();
        }

        ///<summary>
        /// Method returns a list of Roles those belong to the passed Role as group.
        ///</summary>
        /// <param name="a_roleId">Role ID</param>
        /// <param name="a_start">start page</param>
        /// <param name="a_records">number of records</param>
        /// <param name="a_strSortBy">order by</param>
        /// <param name="a_bAscending">true if ascending order</param>
        /// <param name="a_allItemCount">All items corespoding criteria</param>
        /// <returns>Return list of Roles those belong to the passed group</returns>
        public IList<Role> GetActivedInGroup(int a_roleId, int? a_start, int? a_records, 
            string a_strSortBy, bool? a_bAscending, out int a_allItemCount)
        {
            ICriteria result = BuildCriteriaGetActivedInGroup(a_roleId);

            ICriteria countRolesQuery =
               BuildCriteriaGetActivedInGroup(a_roleId).SetProjection(Projections.RowCount());

            // Paging needs both values. Otherwise all rows are returned.
            if (a_start != null && a_records != null)
            {
                result.SetFirstResult((int)a_start);
                result.SetMaxResults((int)a_records);
            }
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                result.AddOrder(new Order(a_strSortBy, a_bAscending != null ? (bool)a_bAscending : true));
            }

            a_allItemCount = countRolesQuery.UniqueResult<int>();
            
            return result.List<Role>();
        }

        /// <summary>
        /// Method returns a list of Roles those doesn't belong to the passed Role as group.
        /// </summary>
        /// <param name="a_roleId">Role ID</param>
        /// <param name="a_filterByApps">filter result by roles applications</param>
        /// <param name="a_start">start page</param>
        /// <param name="a_records">number of records</param>
        /// <param name="a_strSortBy">order by</param>
        /// <param name="a_bAscending">true if ascending order</param>
        /// <param name="a_allItemCount">All items corespoding criteria</param>
        /// <returns>Return list of Roles those doesn't belong to the passed group</returns>
        public IList<Role> GetUnactivedInGroup(int a_roleId, int[] a_filterByApps, int? a_start,
            int? a_records, string a_strSortBy,
            bool? a_bAscending, out int a_allItemCount)
        {
            ICriteria result = BuildCriteriaGetUnactivedInGroup(a_roleId, a_filterByApps);

            ICriteria countRolesQuery =
                BuildCriteriaGetUnactivedInGroup(a_roleId, a_filterByApps).SetProjection(Projections.RowCount());

            // Paging needs both values. Otherwise all rows are returned.
            if (a_start != null && a_records != null)
            {
                result.SetFirstResult((int)a_start);
                result.SetMaxResults((int)a_records);
            }
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                result.AddOrder(new Order(a_strSortBy, a_bAscending != null ? (bool)a_bAscending : true));
            }

            a_allItemCount = countRolesQuery.UniqueResult<int>();

            return result.List<Role>();
        }



        /// <summary>
        /// Method returns a list of active roles in application
        /// </summary>
        /// <param name="a_applicationName">Application name</param>
        /// <returns> Returns a list of active roles in application</returns>
        public IList<Role> GetActivedInApplication(string a_applicationName)
        {
            // The roles are found through the application's Roles collection, matched by exact
            // application name. No rows come back when the name is unknown.
            IQuery q = DataContext.Current().Session().CreateQuery("select role from Application app join app.Roles role where app.Name = ?");
            q.SetParameter(0, a_applicationName);

            return q.List<Role>();
        }

        /// <summary>
        /// Method returns list of all acive user roles for the given application ID
        /// </summary>
        /// <param name="a_accountName">Account name</param>
        /// <param name="a_appID">AppID</param>
        /// <returns> Returns list of all acive user roles for the given application ID</returns>
        public IList<Role> Get4AccountInApp(string a_accountName, int a_appID)
        {
            // A null account name returns an empty list without touching the database.
            if (a_accountName == null)
                return new List<Role>();

            // Distinct is needed because one account can hold several profiles in the same
            // application that grant the same role. A profile counts only from ActiveFrom onward.
            // A null ActiveTo means it has no end date.
            IQuery q = DataContext.Current().Session().CreateQuery("select distinct role from "
                + "Profile prof join prof.Roles role join prof.Account where "
                + "prof.Application.Id = ? and "
                + "prof.Account.Name = ? and "
                + "prof.ActiveFrom <= ? and "
                + "(prof.ActiveTo >= ? or prof.ActiveTo is null) ");
            // The parameters are positional. Their order must follow the order of the ? marks in
            // the query text.
            q.SetParameter(0, a_appID);
            q.SetParameter(1, a_accountName);
            // Today is bound to both date checks, so a profile whose ActiveFrom or ActiveTo equals
            // today still counts as active.
            q.SetParameter(2, DateTimeApp.Today);
            q.SetParameter(3, DateTimeApp.Today);

            return q.List<Role>();
        }

        /// <summary>
        /// Method returns list of all acive primary user roles for the given application ID
        /// </summary>
        /// <param name="a_accountName">Account name</param>
        /// <param name="a_appID">AppID</param>
        /// <returns> Returns list of all acive user roles for the given application ID</returns>
        public IList<Role> Get4AccountInAppPrimary(string a_accountName, int a_appID)
        {
            // A null account name returns an empty list without running the query.
            if (a_accountName == null)
                return new List<Role>();

            // This is the same query as Get4AccountInApp, with one added rule: only profiles of
            // the primary type grant roles.
            IQuery q = DataContext.Current().Session().CreateQuery("select distinct role from "
                + "Profile prof join prof.Roles role join prof.Account where "
                + "prof.Application.Id = ? and "
                + "prof.Account.Name = ? and "
                + "prof.ProfileType = ? and "
                + "prof.ActiveFrom <= ? and "
                + "(prof.ActiveTo >= ? or prof.ActiveTo is null) ");
            // There are five positional parameters, in the order of the ? marks: application,
            // account, profile type, and today twice.
            q.SetParameter(0, a_appID);
            q.SetParameter(1, a_accountName);
            q.SetParameter(2, ProfileType.Primary);
            q.SetParameter(3, DateTimeApp.Today);
            q.SetParameter(4, DateTimeApp.Today);

            return q.List<Role>();
        }

        /// <summary>
        /// function finds unique role with symbol
        /// </summary>
        /// <param name="a_symbol">Symbol</param>
        /// <returns>Role</returns>
        public Role FindBySymbol(string a_symbol)
        {
            // UniqueResult returns null when no role has the symbol. It fails when more than one
            // does, so symbols are expected to be unique.
            return DataContext.Current().Session().CreateQuery(
                "from Role rol where rol.Symbol = :symbol").SetParameter("symbol", a_symbol).UniqueResult<Role>();
        }

        /// <summary>
        /// Method returns count of Roles those match with pased Role symbol
        /// </summary>
        /// <param name="a_symbol">Role symbol</param>
        /// <returns>Rieturn number of Roles those match with pased symbol</returns>
        public int CountRoleFindBySymbol(string a_symbol)
        {
            // The count is taken by loading every matching role and reading the list size, not by
            // a count query.
            return DataContext.Current().Session().CreateQuery(
                                     "from Role rol where rol.Symbol = :symbol").SetParameter("symbol", a_symbol).List().Count;
        }

        /// <summary>
        /// Method returns list of all childern 
        /// </summary>
        /// <param name="a_roleID">Role ID</param>
        /// <returns>Return list of all childern</returns>
        public IList<Role> GetAllChildren(int a_roleID)
        {
            // This is a recursive query. The first part takes the direct members of the given
            // group. Each later pass adds the members of groups already found, with Counters one
            // higher each time.
            ISQLQuery q = DataContext.Current().Session().CreateSQLQuery(@"WITH CHILDREN 
                                     AS 
                                     ( select ROLE_ID, ROL_TYPE, GR2ROL_ROLE, GR2ROL_GROUP,  0 AS Counters  from RoleModuleGroup2Role INNER JOIN RoleModuleRole on Gr2ROL_ROLE=ROLE_ID where ROL_TYPE = 'G' AND  GR2ROL_GROUP = ?
                                         UNION ALL
                                         select N.ROLE_ID, N.ROL_TYPE, M.GR2ROL_ROLE, M.GR2ROL_GROUP,  C.Counters + 1 FROM CHILDREN  AS C
                                         INNER JOIN RoleModuleGroup2Role AS M on M.GR2ROL_GROUP = C.ROLE_ID INNER JOIN RoleModuleRole AS N on M.Gr2ROL_ROLE=N.ROLE_ID WHERE N.ROL_TYPE = 'G' AND M.GR2ROL_GROUP = C.ROLE_ID AND  counters < 100 )
                                        SELECT * FROM RoleModuleRole WHERE ROLE_ID  IN (SELECT ROLE_ID FROM CHILDREN)  ");
            // The single positional parameter is the group id used in the anchor part of the
            // recursion.
            q.SetParameter(0, a_roleID);
            q.AddEntity(typeof(Role));

            return q.List<Role>();
        }

        #endregion

        #region Privates
        //Private methods for building criteria


        /// <summary>
        /// Private method builds criteria for search roles
        /// </summary>
        /// <param name="a_name">role name</param>
        /// <param name="a_symbol">role symbol</param>
        /// <param name="a_activity">role activity</param>
        /// <param name="a_isGroup">flag, if we want to find group</param>
        /// <param name="a_filterByApps">filter result by roles applications</param>
        /// <returns>Criteria for search roles</returns>
        private static ICriteria BuildCriteria(string a_name, string a_symbol,
                                     bool? a_activity, bool? a_isGroup, int[] a_filterByApps)
        {
            // Each filter below is added only when its argument is given. With all arguments null
            // or empty, every role is returned.
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (Role));

            if (!string.IsNullOrEmpty(a_symbol))
            {
                criteria.Add(LikeSearchHelper.GetLikeExpression("Symbol", a_symbol));
            }

            // A null activity means roles are not filtered by their active flag.
            if (a_activity != null)
            {
                criteria.Add(Restrictions.Eq("IsActive", a_activity));
            }

            if (!string.IsNullOrEmpty(a_name))
            {
                criteria.Add(LikeSearchHelper.GetLikeExpression("Name", a_name));
            }

            // A null isGroup returns both groups and plain roles. Otherwise Type is compared with
            // the enum value converted to a char.
            if (a_isGroup != null)
            {
                if ((bool)a_isGroup)
                    criteria.Add(Restrictions.Eq("Type", Convert.ToChar(ROLE_TYPE.GROUP)));
                else
                    criteria.Add(Restrictions.Eq("Type", Convert.ToChar(ROLE_TYPE.ROLE)));
            }

            // The application filter is applied only for a non-empty array. It keeps roles linked
            // to any of the given ids, each role once.
            if (a_filterByApps != null && a_filterByApps.Length > 0)
            {
                criteria.Add(Subqueries.PropertyIn("Id", DetachedCriteria.For(typeof(Role))
                    .CreateAlias("ActiveInApplications", "activeInApp")
                    .Add(Restrictions.In("activeInApp.Id", a_filterByApps))
                    .SetProjection(Projections.Id())));
            }

            return criteria;
        }

        /// <summary>
        /// Private method builds criteria for search roles those doesn't belong to the passed Application.
        /// </summary>
        /// <param name="a_appId">Application Id</param>
        /// <returns>Criteria for search roles</returns>
        private static ICriteria BuildCriteriaGetUnactivedInApplications(int a_appId)
        {
            // The subquery gives the ids of every role linked to the given application. The outer
            // query uses it with NOT IN.
            DetachedCriteria dCrit = DetachedCriteria.For(typeof(Role))
                .CreateAlias("ActiveInApplications", "activeInApp")
                .Add(Restrictions.Eq("activeInApp.Id", (a_appId)))
                .SetProjection(Projections.Id());

            // The roles whose id appears in the subquery are excluded, so a role linked to the
            // application never appears, whatever its other links.
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Role))
                .Add(Subqueries.PropertyNotIn("Id", dCrit)).
                SetProjection(Projections.Distinct(Projections.ProjectionList()
                .Add(Projections.Alias(Projections.Property("Id"), "Id"))
                .Add(Projections.Alias(Projections.Property("Description"), "Description"))
                .Add(Projections.Alias(Projections.Property("Name"), "Name"))
                .Add(Projections.Alias(Projections.Property("Symbol"), "Symbol"))
                .Add(Projections.Alias(Projections.Property("IsActive"), "IsActive"))
                .Add(Projections.Alias(Projections.Property("Type"), "Type"))
                .Add(Projections.Alias(Projections.Property("Creator"), "Creator"))
                .Add(Projections.Alias(Projections.Property("Created"), "Created"))
                .Add(Projections.Alias(Projections.Property("Modifier"), "Modifier"))
                .Add(Projections.Alias(Projections.Property("Modified"), "Modified"))
                )).SetResultTransformer(new AliasToBeanResultTransformer(typeof(Role)));
            return criteria;
        }

        /// <summary>
        /// Private method builds criteria for search roles those belong to the passed application.
        /// </summary>
        /// <param name="a_appId">Application Id</param>
        /// <returns>Criteria for search roles</returns>
        private static ICriteria BuildCriteriaGetActivedInApplication(int a_appId)
        {
            // The join on ActiveInApplications keeps only roles linked to the given application.
            // The distinct projection then yields one row per role.
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Role))
                .CreateAlias("ActiveInApplications", "activeInApp")
                .Add(Restrictions.Eq("activeInApp.Id", (a_appId))).
                SetProjection(Projections.Distinct(Projections.ProjectionList()
                .Add(Projections.Alias(Projections.Property("Id"), "Id"))
                .Add(Projections.Alias(Projections.Property("Description"), "Description"))
                .Add(Projections.Alias(Projections.Property("Name"), "Name"))
                .Add(Projections.Alias(Projections.Property("Symbol"), "Symbol"))
                .Add(Projections.Alias(Projections.Property("IsActive"), "IsActive"))
                .Add(Projections.Alias(Projections.Property("Type"), "Type"))
                .Add(Projections.Alias(Projections.Property("Creator"), "Creator"))
                .Add(Projections.Alias(Projections.Property("Created"), "Created"))
                .Add(Projections.Alias(Projections.Property("Modifier"), "Modifier"))
                .Add(Projections.Alias(Projections.Property("Modified"), "Modified"))
                )).SetResultTransformer(new AliasToBeanResultTransformer(typeof(Role)));
            return criteria;
        }

        /// <summary>
        /// Private method builds criteria for search roles those belong to the passed Profile.
        /// </summary>
        /// <param name="a_profId">Profile Id</param>
        /// <returns>Criteria for search roles</returns>
        private static ICriteria BuildCriteriaGetActivedInProfile(int a_profId)
        {
            // Unlike the other builders, this one has no projection. The roles come back as full
            // entities managed by the session.
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Role))
                .CreateAlias("RoleInProfiles", "roleInProfiles")
                .Add(Restrictions.Eq("roleInProfiles.Id", (a_profId)));
            return criteria;
        }

        /// <summary>
        /// Private method builds criteria for search roles those doesn't belong to the passed Profile.
        /// </summary>
        /// <param name="a_appId">Application Id</param>
        /// <param name="a_profId">Profile Id</param>
        /// <returns>Criteria for search roles</returns>
        private static ICriteria BuildCriteriaGetUnactivedInProfile(int a_appId, int a_profId)
        {
            // The subquery collects the ids of the roles already in the given profile.
            DetachedCriteria dCrit = DetachedCriteria.For(typeof(Role))
                .CreateAlias("RoleInProfiles", "roleInProfiles")
                .Add(Restrictions.Eq("roleInProfiles.Id", (a_profId)))
                .SetProjection(Projections.Id());

            // A role must be linked to the given application and must not be in the given profile.
            // With both rules, a role that belongs to the application and is already in the
            // profile is left out.
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Role))
                .CreateAlias("ActiveInApplications", "activeInApp")
                .Add(Restrictions.Eq("activeInApp.Id", (a_appId)))
                .Add(Subqueries.PropertyNotIn("Id", dCrit)).
                SetProjection(Projections.Distinct(Projections.ProjectionList()
                .Add(Projections.Alias(Projections.Property("Id"), "Id"))
                .Add(Projections.Alias(Projections.Property("Description"), "Description"))
                .Add(Projections.Alias(Projections.Property("Name"), "Name"))
                .Add(Projections.Alias(Projections.Property("Symbol"), "Symbol"))
                .Add(Projections.Alias(Projections.Property("IsActive"), "IsActive"))
                .Add(Projections.Alias(Projections.Property("Type"), "Type"))
                .Add(Projections.Alias(Projections.Property("Creator"), "Creator"))
                .Add(Projections.Alias(Projections.Property("Created"), "Created"))
                .Add(Projections.Alias(Projections.Property("Modifier"), "Modifier"))
                .Add(Projections.Alias(Projections.Property("Modified"), "Modified"))
                )).SetResultTransformer(new AliasToBeanResultTransformer(typeof(Role)));
            return criteria;
        }

        /// <summary>
        /// Private method builds criteria for search roles those belong to the passed group.
        /// </summary>
        /// <param name="a_roleId">Role Id</param>
        /// <returns>Criteria for search roles</returns>
        private static ICriteria BuildCriteriaGetActivedInGroup(int a_roleId)
        {
            // The two aliases join through the Groups link entries to the Group they point at. The
            // filter keeps the roles whose group has the given id.
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Role))
                .CreateAlias("Groups", "inGroups")//roles with that group.
                .CreateAlias("inGroups.Group", "groupG")
                .Add(Restrictions.Eq("groupG.Id", (a_roleId))).
                SetProjection(Projections.Distinct(Projections.ProjectionList()
                                                          .Add(Projections.Alias(Projections.Property("Id"), "Id"))
                                                          .Add(Projections.Alias(Projections.Property("Description"),
                                                                                 "Description"))
                                                          .Add(Projections.Alias(Projections.Property("Name"), "Name"))
                                                          .Add(Projections.Alias(Projections.Property("Symbol"),
                                                                                 "Symbol"))
                                                          .Add(Projections.Alias(Projections.Property("IsActive"),
                                                                                 "IsActive"))
                                                          .Add(Projections.Alias(Projections.Property("Type"), "Type"))
                                                          .Add(Projections.Alias(Projections.Property("Creator"),
                                                                                 "Creator"))
                                                          .Add(Projections.Alias(Projections.Property("Created"),
                                                                                 "Created"))
                                                          .Add(Projections.Alias(Projections.Property("Modifier"),
                                                                                 "Modifier"))
                                                          .Add(Projections.Alias(Projections.Property("Modified"),
                                                                                 "Modified"))
                                               )).SetResultTransformer(new AliasToBeanResultTransformer(typeof(Role)));
            return criteria;
        }

        /// <summary>
        /// Private method builds criteria for search roles those doesn't belong to the passed group.
        /// </summary>
        /// <param name="a_roleId">Role Id</param>
        /// <param name="a_filterByApps">filter result by roles applications</param>
        /// <returns>Criteria for search roles</returns>
        private static ICriteria BuildCriteriaGetUnactivedInGroup(int a_roleId, int[] a_filterByApps)
        {
            // The subquery walks from a role through its Groups entries to the Group, keeping
            // roles whose group has the given id. Those are the current members of that group.
            DetachedCriteria dCrit = DetachedCriteria.For(typeof(Role))
                .CreateAlias("Groups", "inGroups")//returns roles with that role Id role as group.
                .CreateAlias("inGroups.Group", "groupG")
                .Add(Restrictions.Eq("groupG.Id", a_roleId))
                .SetProjection(Projections.Id());

            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Role));

            // The application filter is applied only when the array has items. A null or empty
            // array lists non-members from every application.
            if (a_filterByApps != null && a_filterByApps.Length > 0)
            {
                criteria.CreateCriteria("ActiveInApplications").Add(Restrictions.In("Id", a_filterByApps));
            }

            // Members of the group are excluded by id, so the result holds only roles that could
            // still be added to it.
            criteria.Add(Subqueries.PropertyNotIn("Id", dCrit)) //role is not actived in group with Id=a_roleId
                .SetProjection(Projections.Distinct(Projections.ProjectionList()
                                                        .Add(Projections.Alias(Projections.Property("Id"), "Id"))
                                                        .Add(Projections.Alias(Projections.Property("Description"),
                                                                               "Description"))
                                                        .Add(Projections.Alias(Projections.Property("Name"), "Name"))
                                                        .Add(Projections.Alias(Projections.Property("Symbol"),
                                                                               "Symbol"))
                                                        .Add(Projections.Alias(Projections.Property("IsActive"),
                                                                               "IsActive"))
                                                        .Add(Projections.Alias(Projections.Property("Type"), "Type"))
                                                        .Add(Projections.Alias(Projections.Property("Creator"),
                                                                               "Creator"))
                                                        .Add(Projections.Alias(Projections.Property("Created"),
                                                                               "Created"))
                                                        .Add(Projections.Alias(Projections.Property("Modifier"),
                                                                               "Modifier"))
                                                        .Add(Projections.Alias(Projections.Property("Modified"),
                                                                               "Modified"))
                                             )).SetResultTransformer(new AliasToBeanResultTransformer(typeof(Role)));
            return criteria;
        }
        #endregion
    }
}
