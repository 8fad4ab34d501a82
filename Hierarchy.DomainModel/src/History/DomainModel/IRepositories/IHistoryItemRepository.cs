/*
 * Declares a paged, ordered search of joined history items by object id and object type string,
 * returning a total.
 */
using System.Collections.Generic;

namespace History.DomainModel.IRepositories
{
    public interface IHistoryItemRepository
    {
        IEnumerable<JoinedHistoryItem> GetHistoryItemsByParams(
        	int? a_objectId,
        	string a_objectType,
        	int? a_start,
        	int? a_records,
        	string a_order,
        	bool? a_orderBy,
        	out int a_total);
    }
}
