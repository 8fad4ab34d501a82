/*
 * Searches Event rows by identifier, account-name pattern and date range with paging, and loads a
 * single event by id. FindByParameters builds the filters twice through BuildCriteria. One copy
 * carries ordering and returns the page of rows. The other has no ordering and is projected to a
 * row count for a_totalCount.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Data.Entities.NHibernate5;
using NHibernate;
using NHibernate.Criterion;
using UserIntegration.DomainModel;
using UserIntegration.DomainModel.RepositoryInterfaces;
using RentaRel.Framework.Data;

namespace UserIntegration.DataAccess.Repositiories
{
    public class EventsRepository : IEventsRepository
    {
        #region IEventsRepository Members

        public IEnumerable<Event> FindByParameters(Guid? a_identifier,
                                                   string a_accountName,
                                                   DateTime? a_dtFrom,
                                                   DateTime? a_dtTo,
                                                   int a_start,
                                                   int a_records,
                                                   string a_strOrderBy,
                                                   bool? a_bAscending,
                                                   out int a_totalCount)
        {
            ICriteria criteria = BuildCriteria(a_identifier,
                                               a_accountName,
                                               a_dtFrom,
                                               a_dtTo,
                                               a_strOrderBy,
                                               a_bAscending);

            // Passing a null order keeps ORDER BY out of the count query, which only needs the
            // number of matches.
            ICriteria countCriteria = BuildCriteria(a_identifier,
                                                    a_accountName,
                                                    a_dtFrom,
                                                    a_dtTo,
                                                    null,
                                                    null)
                .SetProjection(Projections.RowCount());

            // Paging is unconditional here. a_start is the zero-based first row and a_records is
            // the page size.
            criteria.SetFirstResult(a_start);
            criteria.SetMaxResults(a_records);

            // The count runs as its own query before the page is listed, and it ignores paging.
            a_totalCount = countCriteria.UniqueResult<int>();

            return criteria.List<Event>();
        }

        public Event Get(int a_id)
        {
            // HQL with a named parameter. UniqueResult gives null when no event has that id.
            return DataContext.Current().Session().CreateQuery("from Event e where e.Id = :id")
                              .SetParameter("id", a_id).UniqueResult<Event>();
        }

        #region Private methods

        private static ICriteria BuildCriteria(Guid? a_identifier,
                                               string a_accountName,
                                               DateTime? a_dtFrom,
                                               DateTime? a_dtTo,
                                               string a_strOrderBy,
                                               bool? a_bAscending)
        {
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Event));
            if (a_identifier.HasValue)
            {
                criteria.Add(Restrictions.Eq("Identifier", a_identifier.Value));
            }

            if (String.IsNullOrEmpty(a_accountName) == false)
            {
                // A '*' in the account name acts as a wildcard, so "adm*" becomes LIKE 'adm%'.
                // Without '*', the LIKE behaves as an exact match, apart from any '%' or '_'
                // already in the input.
                criteria.Add(Restrictions.Like("AccountName", a_accountName.Replace('*', '%')));
            }

            // Both the from and to bounds are inclusive, and either may be omitted for an
            // open-ended range.
            if (a_dtFrom.HasValue)
            {
                criteria.Add(Restrictions.Ge("Date", a_dtFrom.Value));
            }

            if (a_dtTo.HasValue)
            {
                criteria.Add(Restrictions.Le("Date", a_dtTo.Value));
            }

            if (String.IsNullOrEmpty(a_strOrderBy) == false)
            {
                // The sort direction defaults to ascending when a_bAscending is null.
                criteria.AddOrder(new Order(a_strOrderBy, a_bAscending.HasValue ? a_bAscending.Value : true));
            }

            return criteria;
        }

        #endregion

        #endregion
    }
}
