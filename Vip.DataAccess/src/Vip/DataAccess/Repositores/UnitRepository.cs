/*
 * Searches Unit entities with many optional filters and paging, returning one page plus a total
 * count. FindByParameters calls BuildCriteria twice with the same filters: once with the sort
 * order for the rows, and once without it, projected to a row count. Text filters go through expr,
 * which switches between exact and wildcard matching. Several filters are raw SQL fragments that
 * reach the root unit row through this_, the SQL alias NHibernate gives the root entity, and its
 * HU_ID column.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Data.Entities.NHibernate5;
using NHibernate;
using NHibernate.Criterion;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data;
using NHibernate.SqlCommand;
using Vip.DomainModel.ProfileToUnit;

namespace Vip.DataAccess.Repositores
{
    public class UnitRepository : IUnitRepository
    {
        #region IUnitRepository Members

        public IList<Unit> FindByParameters(int? a_excludedId,
                                            string a_name,
                                            string a_primaryId,
                                            string a_secondaryId,
                                            Guid? a_uniqueId,
                                            string a_city,
                                            string a_street,
                                            Guid? a_type,
                                            bool? a_active,
                                            bool? a_publish,
                                            int? a_notHierarchyId,
                                            bool? a_isInHierarchy,
                                            int? a_accountId,
                                            int[] a_filterByApps,
                                            int? a_start,
                                            int? a_records,
                                            string a_strSortBy,
                                            bool? a_bAscending,
                                            out int a_totalCount)
        {
            // BuildCriteria takes its arguments in a different order from this method's
            // parameters. The sort settings come before a_excludedId, a_accountId and
            // a_filterByApps.
            var crit = BuildCriteria(a_name,
                                     a_primaryId,
                                     a_secondaryId,
                                     a_city,
                                     a_street,
                                     a_type,
                                     a_active,
                                     a_publish,
                                     a_notHierarchyId,
                                     a_isInHierarchy,
                                     a_strSortBy,
                                     a_bAscending,
                                     a_excludedId,
                                     a_accountId,
                                     a_filterByApps);

            // Count query with identical filters and a null sort, so a_totalCount reflects all
            // matches rather than the page.
            var countCrit = BuildCriteria(a_name,
                                          a_primaryId,
                                          a_secondaryId,
                                          a_city,
                                          a_street,
                                          a_type,
                                          a_active,
                                          a_publish,
                                          a_notHierarchyId,
                                          a_isInHierarchy,
                                          null,
                                          null,
                                          a_excludedId,
                                          a_accountId,
                                          a_filterByApps)
                .SetProjection(Projections.RowCount());

            // Paging applies only when both values exist. Otherwise all matches are returned.
            if (a_start.HasValue && a_records.HasValue)
            {
                crit.SetFirstResult(a_start.Value);
                crit.SetMaxResults(a_records.Value);
            }

            a_totalCount = countCrit.UniqueResult<int>();

            return crit.List<Unit>();
        }

        #region Helper methods

        private ICriteria BuildCriteria(string a_name,
                                        string a_primaryId,
                                        string a_secondaryId,
                                        string a_city,
                                        string a_street,
                                        Guid? a_type,
                                        bool? a_active,
                                        bool? a_publish,
                                        int? a_notHierarchyId,
                                        bool? a_isInHierarchy,
                                        string a_strSortBy,
                                        bool? a_bAscending,
                                        int? a_excludedId,
                                        int? a_accountId,
                                        int[] a_filterByApps)
        {
            ICriteria crit = DataContext.Current().Session().CreateCriteria(typeof(Unit));
            // Each string filter is skipped when null or empty. Otherwise expr picks exact or
            // wildcard matching.
            if (String.IsNullOrEmpty(a_name) == false)
                crit.Add((expr(a_name, "Name")));

            if (String.IsNullOrEmpty(a_primaryId) == false)
                crit.Add((expr(a_primaryId, "PrimaryId")));

            if (String.IsNullOrEmpty(a_secondaryId) == false)
                crit.Add((expr(a_secondaryId, "SecondaryId")));

            if (String.IsNullOrEmpty(a_city) == false)
                crit.Add((expr(a_city, "Address.City")));

            if (String.IsNullOrEmpty(a_street) == false)
                crit.Add((expr(a_street, "Address.Street")));

            // Matches on the id of the related UnitType.
            if (a_type.HasValue)
                crit.Add(Restrictions.Eq("UnitType.Id", a_type.Value));

            if (a_active.HasValue)
            {
                // jestli je filtrovano na aktualni, je to pro pripad kdy active je null nebo 0. Tady krade otaznik, protoze se musi vzit v uvahu null a 0
                if (a_active.Value == false)
                {

                    // a_active false produces Active = false OR Active IS NULL, while true (below)
                    // produces only Active = true.
                    ICriterion critActive = Restrictions.Eq("Active", a_active.Value);
                    ICriterion critActiveNull = Restrictions.IsNull("Active");
                    crit.Add(Restrictions.Or(critActive, critActiveNull));
                }
                else
                {
                    crit.Add(Restrictions.Eq("Active", a_active));
                }
            } 
            if (a_publish.HasValue)
            {
                // jestli je filtrovano na publish, je to pro pripad kdy publish je null nebo 0. Tady krade otaznik, protoze se musi vzit v uvahu null a 0
                if (a_publish.Value == false)
                {
                    // The same rule for Published: false also accepts null, and true accepts only
                    // true.
                    ICriterion critActive = Restrictions.Eq("Published", a_publish.Value);
                    ICriterion critActiveNull = Restrictions.IsNull("Published");
                    crit.Add(Restrictions.Or(critActive, critActiveNull));
                }
                else
                {
                    crit.Add(Restrictions.Eq("Published", a_publish));
                }
            }

            if (a_notHierarchyId.HasValue)
            {
                // Keeps units with no HierarchyUnitRelation row naming them as slave in the given
                // hierarchy. For example, a_notHierarchyId 5 drops every unit with a relation
                // where HUR_SLAVE is the unit's HU_ID and HUR_HIERARCHY_ID is 5.
                string sql = String.Format(" 0 = (Select count(*) from HierarchyUnitRelation where HUR_SLAVE = this_.HU_ID and HUR_HIERARCHY_ID = {0} )", a_notHierarchyId);
                crit.Add(Expression.Sql(sql));
            }

            if (a_isInHierarchy != null && a_isInHierarchy.Value)
            {
                string sql = " 0 = (Select count(*) from HierarchyUnitRelation where HUR_SLAVE = this_.HU_ID)";
                crit.Add(Expression.Sql(sql));
            }

            if (String.IsNullOrEmpty(a_strSortBy) == false)
            {
                // The order is only added to the row query, because the count call passes a null
                // sort.
                crit.AddOrder(new Order(a_strSortBy, a_bAscending.HasValue ? a_bAscending.Value : true));
            }

            if (a_excludedId.HasValue)
            {
                // Removes the single unit with this Id from both the rows and the count.
                crit.Add(Restrictions.Not(Restrictions.Eq("Id", a_excludedId)));
            }

            if (a_accountId.HasValue)
            {
                // Keeps units linked through Profile2UnitProfile2Unit (p2u_uv_id) to at least one
                // RoleModuleProfile whose prof_acc_id is the given account.
                string sql = string.Format("0 < (Select count(*) from Profile2UnitProfile2Unit p2u inner join RoleModuleProfile prof on p2u.p2u_pv_id = prof.prof_id and prof.prof_acc_id = {0} and p2u.p2u_uv_id = this_.HU_ID )", a_accountId);
                crit.Add(Expression.Sql(sql));
            }

            if (a_filterByApps != null && a_filterByApps.Length != 0)
            {
                // Same join, but keeps units linked to a profile of any listed application. The
                // array {3, 7} becomes "3, 7" inside IN (...), and a null or empty array adds no
                // filter.
                string sql = string.Format("0 < (Select count(*) from Profile2UnitProfile2Unit p2u inner join RoleModuleProfile prof on p2u.p2u_pv_id = prof.prof_id and prof.prof_app_id in ({0}) and p2u.p2u_uv_id = this_.HU_ID )", string.Join(", ", a_filterByApps));
                crit.Add(Expression.Sql(sql));
            }

            return crit;
        }

        /// <summary>
        /// A '*' anywhere produces a LIKE with each '*' turned into '%', so "Nor*" becomes LIKE
        /// 'Nor%'. Without '*', it is an exact equality, so "North" matches only "North".
        /// </summary>
        private static ICriterion expr(string a_param, string a_property)
        {
            if (a_param.Contains("*"))
                return Restrictions.Like(a_property, a_param.Replace('*', '%'));

            return Restrictions.Eq(a_property, a_param);
        }

        #endregion

        #endregion
    }
}
