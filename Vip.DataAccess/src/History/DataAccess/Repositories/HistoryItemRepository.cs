/*
 * Pages through JoinedHistoryItem records, optionally filtered by object id and object type.
 * GetHistoryItemsByParams builds the same filter twice through BuildCriteria. One copy gets a
 * row-count projection for the total, and the other gets paging and ordering and returns the rows.
 * Both queries run on the session from DataContext.Current().
 */
using System;
using System.Collections.Generic;
using History.DomainModel;
using History.DomainModel.IRepositories;
using RentaRel.Framework.Data.Entities.NHibernate5;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;

namespace History.DataAccess.Repositories
{
    public class HistoryItemRepository : IHistoryItemRepository
    {
        #region IHistoryItemRepository Members

        public IEnumerable<JoinedHistoryItem> GetHistoryItemsByParams(int? a_objectId,
                                                                      string a_objectType,
                                                                      int? a_start,
                                                                      int? a_records,
                                                                      string a_order,
                                                                      bool? a_orderBy,
                                                                      out int a_total)
        {
            // Row query. Paging and ordering are added to this instance only, so they never affect
            // the count.
            ICriteria criteria = BuildCriteria(a_objectId,
                                               a_objectType);

            // A second, independent criteria with the same filters, projected to a row count so
            // a_total reports all matches rather than just the page.
            ICriteria countCriteria = BuildCriteria(a_objectId,
                                                    a_objectType)
                .SetProjection(Projections.RowCount());

            // Paging applies only when both values are given. If either is null, every matching
            // row is returned.
            if (a_start.HasValue && a_records.HasValue)
            {
                criteria.SetFirstResult(a_start.Value);
                criteria.SetMaxResults(a_records.Value);
            }

            if (!String.IsNullOrEmpty(a_order))
            {
                // a_order is passed to NHibernate as the property name to sort on. A null
                // a_orderBy means ascending.
                criteria.AddOrder(new Order(a_order, a_orderBy.HasValue ? a_orderBy.Value : true));
            }

            a_total = countCriteria.UniqueResult<int>();

            return criteria.List<JoinedHistoryItem>();
        }

        #endregion

        /// <summary>
        /// A null id or a null/empty type leaves that filter out, so with both absent every history
        /// item matches.
        /// </summary>
        private static ICriteria BuildCriteria(int? a_objectId,
                                               string a_objectType)
        {
            ICriteria criteria =
                DataContext.Current().Session().CreateCriteria(typeof(JoinedHistoryItem), "JoinedHistoryItem");
            if (a_objectId.HasValue)
            {
                criteria.Add(Restrictions.Eq("ObjectId", a_objectId));
            }

            if (!String.IsNullOrEmpty(a_objectType))
            {
                criteria.Add(Restrictions.Eq("ObjectType", a_objectType));
            }

            return criteria;
        }
    }
}
