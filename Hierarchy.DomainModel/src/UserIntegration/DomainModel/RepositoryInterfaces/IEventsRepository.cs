/*
 * Declares event search by Guid, account name and date range, with non-nullable paging values,
 * plus lookup by int id.
 */
using System;
using System.Collections.Generic;

namespace UserIntegration.DomainModel.RepositoryInterfaces
{
	public interface IEventsRepository
	{
		IEnumerable<Event> FindByParameters(
		  Guid? a_identifier,
		  string a_accountName,
		  DateTime? a_dtFrom,
		  DateTime? a_dtTo,
          int a_start,
		  int a_records,
		  string a_strOrderBy,
		  bool? a_bAscending,
		  out int a_totalCount);

		Event Get(int a_id);
	}
}
