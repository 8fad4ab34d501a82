using System.Collections.Generic;
using Hierarchy.DomainModel;
using Hierarchy.ImportExportStructures;

namespace Hierarchy.ServiceLayer
{
    public interface IImportExportServices
    {
        IEnumerable<UnitTypeDT> IsUnitTypeInDB(ImportExportUnitType a_ieutUnitType);

        IEnumerable<UnitDT> IsUnitInDB(ImportExportUnit a_ieuUnit);

        IEnumerable<PersonDT> IsAccountInDB(ImportExportPerson a_iePerson);

        /// <summary>
        /// Besides the structure, this takes a bool, so the same structure can be checked under two
        /// different settings.
        /// </summary>
        IEnumerable<HierarchyDT> IsHierarchyInDB(ImportExportHierarchy a_ieuHierarchy, bool a_bUnitHierarchy);

        /// <summary>
        /// This returns a single UnitRelationDT, while the unit, type, account and hierarchy
        /// lookups return sequences.
        /// </summary>
        UnitRelationDT IsUnitRelationInDB(ImportExportUnitRelation a_ieurUnitRelation);

        /// <summary>
        /// This returns only a bool, not the matching record.
        /// </summary>
        bool IsPersonRelationInDB(ImportExportPersonRelation a_ieprPersonalRelation);

        IEnumerable<UnitType> GetUnitTypes(out int a_nCount);

        IEnumerable<Unit> GetUnits(out int a_nCount);

        IEnumerable<Person> GetPersons(out int a_nCount);

        IEnumerable<UnitRelation> GetUnitRelations(out int a_nCount);

        IEnumerable<HierarchyDT> GetPersonalHierarchies(out int a_nCount);

        IEnumerable<HierarchyDT> GetUnitHierarchies(out int a_nCount);

        IEnumerable<Relation<Person>> GetPersonRelations(out int a_nCount);
        /// <summary>
        /// Only units and personal hierarchies have export and import operations here. Each takes a
        /// file path and reports a text message through the out parameter.
        /// </summary>
        bool ExportUnits(string a_strPath, out string a_strMessage);

        bool ImportUnits(string a_strPath, out string a_strMessage);

        bool ExportPersonalHierarchies(string a_strPath, out string a_strMessage);

        bool ImportPersonalHierarchies(string a_strPath, out string a_strMessage);
    }
}
