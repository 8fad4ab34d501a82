/*
 * Declares the unit type service, keyed by Guid rather than int. It covers lookup, paged search,
 * create, update, remove with a separate removal check, symbol validation and publishing. It also
 * saves versions explicitly by passing a UnitTypeDT together with a History Operation value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using History.DomainModel;
using History.ServiceLayer.Versions;

namespace Hierarchy.ServiceLayer
{
    public interface IUnitTypeServices : IVersionProvider
    {
        UnitTypeDT GetUnitTypeById(Guid a_id);
        /// <summary>
        /// This returns domain UnitType objects, while GetUnitTypeById and the search return
        /// UnitTypeDT.
        /// </summary>
        IEnumerable<DomainModel.UnitType> GetAllUnitTypes(out int a_totalCount);
        IEnumerable<UnitTypeDT> GetUnitTypesByParameters(string a_name, string a_symbol, bool? a_published, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);
        UnitTypeDT CreateNewUnitType(string a_name, string a_symbol, string a_description);
        UnitTypeDT UpdateUnitType(Guid a_id, string a_name, string a_symbol, string a_description);
        bool RemoveUnitType(Guid a_id);
        bool IsValidRemoveUnitType(Guid a_id);
        DataTable GetDataTableUnitTypes(IEnumerable<UnitTypeDT> a_hierarchyUnitTypeCollection);
        /// <summary>
        /// Symbol validation takes the id and name as well as the symbol.
        /// GetValidationStatusWithMessage takes the same three values and returns a bool and string
        /// pair.
        /// </summary>
        bool IsValidSymbol(Guid a_id, string a_name, string a_symbol);
        void Publish(Guid a_id);
        /// <summary>
        /// Version saving is part of this contract directly, taking the data-transfer object and
        /// the Operation that was performed.
        /// </summary>
        void SaveVersion(UnitTypeDT unitTypeDt, Operation operation);
        Tuple<bool, string> GetValidationStatusWithMessage(Guid a_id, string a_name, string a_symbol);
        Tuple<bool, string> PublishWithMessage(Guid a_id);
    }
}
