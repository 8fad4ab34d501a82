/*
 * Declares the unit service. It reads units as UnitDT or as domain Unit objects and searches with
 * many nullable filters plus paging and sorting, each search reporting its total through an out
 * int. It also creates and updates units, switches activation and publish state, merges one unit
 * into another, and validates field values. Several operations come in two forms: a bare bool or
 * void result, and a bool and string pair. Through IVersionProvider it also supplies syndication
 * items for modified objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using History.ServiceLayer.Versions;

namespace Hierarchy.ServiceLayer
{
    public interface IUnitServices: IVersionProvider
    {
        UnitDT GetUnitById(int a_id);
        UnitDT GetUnitById_WCF(int a_id);

        DomainModel.Unit GetUnitNotDTById(int a_id);
        /// <summary>
        /// Compared with GetUnitsByParameters_WCF, this adds an excluded id, an account id, an
        /// application id array and the two sort arguments. Every other filter is shared.
        /// </summary>
        IEnumerable<UnitDT> GetUnitsByParameters(int? a_excludedID, string a_name, string a_ident, string a_ident_secound, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type, bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_accountId, int[] a_filterByApps, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);
        IEnumerable<UnitDT> GetUnitsByParameters_WCF(string a_name, string a_ident, string a_ident_secound, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type, bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, out int a_totalCount);
        IEnumerable<DomainModel.Unit> GetAllUnits(out int a_totalCount);
        /// <summary>
        /// The master id is nullable. The remaining filters mirror GetUnitsByParameters_WCF, plus
        /// the sort arguments.
        /// </summary>
        IEnumerable<UnitDT> GetMergedUnitsByParameters(int? a_masterID, 
            string a_name, 
            string a_ident,
            string a_ident_secound, 
            Guid? a_uniqueId, 
            string a_city, 
            string a_street, 
            Guid? a_type, 
            bool? a_active, 
            bool? a_publish, 
            int? a_notHierarchyId,
            bool? a_isInHierarchy,
            int? a_start, 
            int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);
        /// <summary>
        /// The type is a nullable Guid here, while IsValid and GetValidationStatus take the type as
        /// a string.
        /// </summary>
        UnitDT CreateNewUnit(string a_name, string a_description, string a_ident, string a_ident_secound, string a_city, string a_street, string a_street_no, string a_zip_code, Guid? a_type);
        UnitDT UpdateUnitsMasterUnit(int a_id, int a_merge_to_id);
        /// <summary>
        /// The unit id is nullable here, unlike the other single-unit operations, which require an
        /// int.
        /// </summary>
        UnitDT UpdateUnit(int? a_id, string a_name, string a_description, string a_ident, string a_ident_secound, string a_city, string a_street, string a_street_no, string a_zip_code, Guid? a_type);
        bool RemoveUnit(int a_id);
        void ActivatedUnit(int a_id);
        void DeactivatedUnit(int a_id);
        void UnPublishUnit(int a_id);
        DataTable GetDataTableUnit(IEnumerable<UnitDT> a_hierarchyUnitCollection);
        /// <summary>
        /// IsValid takes primary and secondary id parameters where CreateNewUnit and UpdateUnit use
        /// a_ident and a_ident_secound.
        /// </summary>
        bool IsValid(int? a_id, string a_name, string a_description, string a_primaryId, string a_secondaryId, string a_city, string a_street, string a_street_no, string a_zip_code, string a_typeGuid);
        void PublishedUnit(int a_id);
        bool IsPublish(int a_id);
        bool IsMerged(int a_id);
        /// <summary>
        /// Both ValidateUnitID overloads, one for a nullable int and one for a string, produce an
        /// int through the out parameter beside the bool result.
        /// </summary>
        bool ValidateUnitID(int? a_id, out int a_out_id);
        bool ValidateUnitID(string a_str_id, out int a_out_id);
        bool UpdateProfileToUnit(int a_OldUnit, int a_NewUnit);
        /// <summary>
        /// MergeUnitsAndGetMessage takes the same two ids in the same order, first the unit being
        /// merged, then the target, and adds a bool and string result.
        /// </summary>
        void MergeUnits(int unit_to_merge_id, int unit_to_merge_to_id);
        Tuple<bool, string> GetValidationStatus(int? a_id, string a_name, string a_description, string a_primaryId, string a_secondaryId, string a_city, string a_street, string a_street_no, string a_zip_code, string a_typeGuid);
        Tuple<bool, string> PublishAndSetMessage(int a_id);
        Tuple<bool, string> MergeUnitsAndGetMessage(int unit_to_merge_id, int unit_to_merge_to_id);
        /// <summary>
        /// These two overloads mirror ValidateUnitID, returning a bool and string pair in place of
        /// the bare bool.
        /// </summary>
        Tuple<bool, string> ValidateUnitIDAndGetMessage(string a_str_id, out int a_out_id);
        Tuple<bool, string> ValidateUnitIDAndGetMessage(int? a_id, out int a_out_id);
    }
}
