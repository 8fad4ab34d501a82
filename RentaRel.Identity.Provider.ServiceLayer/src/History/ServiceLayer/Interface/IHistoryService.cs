/*
 * Declares the history service. It records a change entry from creator id, object id, object type
 * name and change text, reads raw entries for one object, pages through joined entries, and
 * converts any sequence into a DataTable.
 */
using History.DomainModel;
using History.ServiceLayer.DataTransfer;
using System.Collections.Generic;
using System.Data;

namespace History.ServiceLayer.Interface
{
    public interface IHistoryService
    {
        void SaveHistoryItem(int a_creator, int a_objectId, string a_objectType, string a_changes);
        IEnumerable<HistoryItem> GetHistoryItemsByParameters(int a_objectId, string a_objectType);
        /// <summary>
        /// Every filter and paging argument is nullable. a_order is a string, while a_orderBy is a
        /// nullable bool; the total comes back through the out parameter.
        /// </summary>
        IEnumerable<JoinedHistoryItemDT> GetHistoryItems(
            int?   a_objectId, 
            string a_objectType, 
            int?   a_start, 
            int?   a_records, 
            string a_order, 
            bool?  a_orderBy, 
            out int a_total);

        /// <summary>
        /// The conversion is generic over T, so one method serves any item type passed in.
        /// </summary>
        DataTable GetDataTableHistory<T>(IEnumerable<T> a_historyObjectTypeDts);
    }
}
