/*
 * Carries a unit relation across export and import as one separated text row: hierarchy Id, master
 * unit OldID and slave unit OldID. Export builds the object from a UnitRelation and calls
 * WriteEntityData. ValidateEntityData checks the split fields that ReadEntityData then parses with
 * int.Parse, which throws on bad input. NewID starts at 0 for the importing side to fill. Equality
 * and hashing use master, slave and hierarchy Id, not OldID or NewID.
 */
using System;
using System.Linq;
using System.Text;

namespace Hierarchy.ImportExportStructures
{
    public class ImportExportUnitRelation : ImportExportBase, IImportExportMethods
    {
        private int m_nHierarchyId;
        private ImportExportUnit m_slaveUnit;

        public ImportExportUnitRelation()
            : base()
        {
            // Master and slave start as empty units, so ReadEntityData can set their OldID
            // directly.
            Master = new ImportExportUnit();
            m_slaveUnit = new ImportExportUnit();
            OldID = 0;
            NewID = 0;
            m_nHierarchyId = 0;
        }

        public ImportExportUnitRelation(DomainModel.UnitRelation a_unitRelation)
        {
            // A root relation has no master, so Master stays null and WriteEntityData writes an
            // empty field for it.
            if (a_unitRelation.Master != null)
                Master = new ImportExportUnit(a_unitRelation.Master);
            else Master = null;
            m_slaveUnit = new ImportExportUnit(a_unitRelation.Slave);
            OldID = a_unitRelation.Id;
            m_nHierarchyId = a_unitRelation.Hierarchy.Id;
            NewID = 0;
        }

        /// <summary>
        /// Needs at least three fields, or indexing throws. Fields 0 and 2 must pass IsStringInt,
        /// and field 1 may also be empty; for example, ["3", "", "7"] passes.
        /// </summary>
        public static bool ValidateEntityData(object[] a_oData)
        {
            if (IsObjectString(a_oData[0]) && IsStringInt(a_oData[0].ToString()))
                if (IsObjectString(a_oData[1]))
                    if (IsStringInt(a_oData[1].ToString()) || String.IsNullOrEmpty(a_oData[1].ToString()))
                        if (IsObjectString(a_oData[2]) && IsStringInt(a_oData[2].ToString()))
                        {
                            return true;
                        }
            return false;
        }

        public string WriteEntityData()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(m_nHierarchyId);
            sb.Append(ImportExportBase.DataSeparator);
            // The object cast bypasses any == overload on ImportExportUnit, so this is a plain
            // null check.
            if ((object)Master != null)
                sb.Append(Master.OldID);
            else sb.Append("");
            sb.Append(ImportExportBase.DataSeparator);
            sb.Append(m_slaveUnit.OldID);
            AddEscapeCharacters(sb);
            return sb.ToString();
        }

        public static ImportExportUnitRelation ReadEntityData(object[] a_oData)
        {
            ImportExportUnitRelation unitRelation = new ImportExportUnitRelation();

            unitRelation.m_nHierarchyId = int.Parse(a_oData[0].ToString());
            // An empty or null master field becomes OldID 0 on a non-null Master. For example,
            // ["3", "", "7"] gives HierarchyID 3, master 0 and slave 7.
            unitRelation.Master.OldID = a_oData[1] != null && !String.IsNullOrEmpty(a_oData[1].ToString()) ? int.Parse(a_oData[1].ToString()) : 0;
            unitRelation.m_slaveUnit.OldID = int.Parse(a_oData[2].ToString());

            return unitRelation;
        }

        public static bool operator ==(ImportExportUnitRelation a_relation1, ImportExportUnitRelation a_relation2)
        {
            // Casting to object keeps this operator from calling itself. Two nulls are equal, and
            // one null against a non-null is not.
            if ((object)a_relation1 != null && (object)a_relation2 != null)
            {
                if (a_relation1.Master == a_relation2.Master && a_relation1.Slave == a_relation2.Slave && a_relation1.HierarchyID == a_relation2.HierarchyID)
                    return true;
                else return false;
            }
            return ReferenceEquals(a_relation1, a_relation2);
        }

        public static bool operator !=(ImportExportUnitRelation a_relation1, ImportExportUnitRelation a_relation2)
        {
            return !(a_relation1 == a_relation2);
        }

        public override bool Equals(object obj)
        {
            ImportExportUnitRelation unitRelation = obj as ImportExportUnitRelation;
            // The == here resolves to the overload above, because both operands are typed
            // ImportExportUnitRelation.
            if ((object)unitRelation != null && unitRelation == this)
                return true;
            else return false;
        }

        /// <summary>
        /// Like equality, this leaves out OldID and NewID.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            // A null Master contributes 0 instead of throwing.
            hash = hash * 23 + ((object)Master != null ? Master.GetHashCode() : 0);
            hash = hash * 23 + Slave.GetHashCode();
            hash = hash * 23 + HierarchyID.GetHashCode();
 
            return hash;
        }

        #region Properties

        public ImportExportUnit Master { get; set; }

        public ImportExportUnit Slave
        {
            set { m_slaveUnit = value; }
            get { return m_slaveUnit; }
        }

        public int OldID { get; set; }

        public int NewID { get; set; }

        public int HierarchyID
        {
            get { return m_nHierarchyId; }
            set { m_nHierarchyId = value; }
        }

        #endregion
    }
}
