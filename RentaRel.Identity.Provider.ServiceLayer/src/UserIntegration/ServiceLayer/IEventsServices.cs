/*
 * Declares event lookup: a paged, sorted search with nullable filters that reports a total count,
 * retrieval by id, and conversion to a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace UserIntegration.ServiceLayer
{
    public interface IEventsServices
    {
        IEnumerable<EventDT> Find(Guid? a_identifier, string a_accountName, DateTime? a_dtFrom, DateTime? a_dtTo,
                                  int a_start, int a_records, string a_strOrderBy, bool? a_bAscending,
                                  out int a_totalCount);

        EventDT Get(int a_id);

       System.Data.DataTable GetEventsDataTable(IEnumerable<EventDT> a_eventsCollection);
    }
}
