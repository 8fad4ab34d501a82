/*
 * Returns event searches and lookups from the events repository as EventDT objects, and can
 * flatten a set of them into a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UserIntegration.DomainModel.RepositoryInterfaces;
using UserIntegration.DomainModel;
using DataTableConverter;

namespace UserIntegration.ServiceLayer
{
    /// <summary>
    /// Events service interface implementation
    /// </summary>
    public class EventsServicesImpl : IEventsServices
    {
        private readonly IEventsRepository m_evtRepository;

        public EventsServicesImpl(IEventsRepository evtRepository)
        {
            this.m_evtRepository = evtRepository;
        }

        /// <summary>
        /// Search Events
        /// </summary>
        /// <returns>Event collection</returns>
        public IEnumerable<EventDT> Find(Guid? a_identifier, string a_accountName, DateTime? a_dtFrom, DateTime? a_dtTo, int a_start, int a_records, string a_strOrderBy, bool? a_bAscending, out int a_totalCount)
        {
            // The Select is deferred, so each EventDT is built only when the caller enumerates the
            // result. a_totalCount, however, is already set when the repository returns.
            return m_evtRepository.FindByParameters(a_identifier, a_accountName, a_dtFrom, a_dtTo, a_start, a_records, a_strOrderBy, a_bAscending, out a_totalCount).Select(e => new EventDT(e));
        }

        #region Retrieve data

        /// <summary>
        /// Get Event Data Transfer Object by ID
        /// </summary>
        /// <returns>Event Data Transermission Object</returns>
        public EventDT Get(int a_id)
        {
            // The repository result goes straight to the EventDT constructor, which reads its
            // properties, so a null result throws a NullReferenceException there.
            return new EventDT(m_evtRepository.Get(a_id));
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Konwertuje dane do tabeli DataTable
        /// </summary>
        /// <returns>Kolekcja</returns>
        public DataTable GetEventsDataTable(IEnumerable<EventDT> a_eventsCollection)
        {
            // No recursive names are given, so each public property of EventDT becomes one column,
            // for example Id, Identifier, Date and AccountName.
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_eventsCollection);
        }

        #endregion
    }
}
