/*
 * Carries a unit type across export and import as one separated text row: original GUID, Name,
 * Symbol, Description and Published. WriteEntityData escapes separators in the three text fields,
 * and ReadEntityData removes that escaping, so text containing the separator survives the round
 * trip. The exporting database's GUID is kept as OldID, and NewID stays empty until the importing
 * side assigns it. Two instances are equal when Name and Description match, whatever their Symbol,
 * Published flag or IDs.
 */
using System;
using System.Linq;
using System.Text;

namespace Hierarchy.ImportExportStructures
{
    public class ImportExportUnitType : ImportExportBase, IImportExportMethods
    {
        #region Informations about ImportExportUnitType (private)
        private string m_strSymbol;
        private Guid m_gOriginalIDInExportedDB = Guid.Empty;//id of unitType from database which exports
        private Guid m_gNewIDInLocalDB = Guid.Empty;//id of unitType from database which imports
        #endregion

        #region Constructors
        /// <summary>
        /// Every field gets a non-null default, so GetHashCode does not meet a null Name or
        /// Description on a fresh instance.
        /// </summary>
        public ImportExportUnitType()
        {
            Description = String.Empty;
            Name = String.Empty;
            m_gNewIDInLocalDB = Guid.Empty;
            m_gOriginalIDInExportedDB = Guid.Empty;
            m_strSymbol = String.Empty;
            Published = false;
        }

        public ImportExportUnitType(DomainModel.UnitType a_unitType)
        {
            // A null unit type yields the same empty defaults as the parameterless constructor.
            if (a_unitType != null)
            {
                m_strSymbol = a_unitType.Symbol;
                Published = a_unitType.Published;
                Description = a_unitType.Description;
                Name = a_unitType.Name;
                m_gOriginalIDInExportedDB = a_unitType.Id;
            }
            else
            {
                Description = String.Empty;
                Name = String.Empty;
                m_strSymbol = String.Empty;
                Published = false;
                m_gOriginalIDInExportedDB = Guid.Empty;
            }
            // NewID is never taken from the source entity; it always starts empty here.
            m_gNewIDInLocalDB = Guid.Empty;
        }

        #endregion

        #region Implementation of IImportExportMethods

        /// <summary>
        /// Needs at least five fields, or indexing throws. Field 0 must pass IsStringGUID and field
        /// 4 must pass IsStringBool, since those are the fields ReadEntityData parses. Fields 1 to
        /// 3 only need to be strings.
        /// </summary>
        public static bool ValidateEntityData(object[] a_oData)
        {
            if (IsObjectString(a_oData[0]) && IsStringGUID(a_oData[0].ToString()))
                if (IsObjectString(a_oData[1]) && IsObjectString(a_oData[2]) && IsObjectString(a_oData[3]) &&
                    IsObjectString(a_oData[4]) && IsStringBool(a_oData[4].ToString()))
                {
                    return true;
                }
            return false;
        }

        public string WriteEntityData()
        {
            StringBuilder sb = new StringBuilder();

            // Appending a Guid writes its standard hyphenated form, which new Guid(string) reads
            // back.
            sb.Append(m_gOriginalIDInExportedDB);
            sb.Append(ImportExportBase.DataSeparator);
            sb.Append(EscapeSeparator(Name));
            sb.Append(ImportExportBase.DataSeparator);
            sb.Append(EscapeSeparator(m_strSymbol));
            sb.Append(ImportExportBase.DataSeparator);
            sb.Append(EscapeSeparator(Description));
            sb.Append(ImportExportBase.DataSeparator);
            // A bool appends as "True" or "False", which bool.Parse accepts.
            sb.Append(Published);
            AddEscapeCharacters(sb);
            return sb.ToString();
        }

        public static ImportExportUnitType ReadEntityData(object[] a_oData)
        {
            ImportExportUnitType unitType = new ImportExportUnitType();

            // The field order must match WriteEntityData: GUID, Name, Symbol, Description,
            // Published. new Guid and bool.Parse throw FormatException on text that
            // ValidateEntityData would reject.
            unitType.m_gOriginalIDInExportedDB = new Guid(a_oData[0].ToString());
            unitType.Name = RemoveSeparatorEscape(a_oData[1].ToString());
            unitType.m_strSymbol = RemoveSeparatorEscape(a_oData[2].ToString());
            unitType.Description = RemoveSeparatorEscape(a_oData[3].ToString());
            unitType.Published = bool.Parse(a_oData[4].ToString());
            
            return unitType;
        }

        public static bool operator ==(ImportExportUnitType a_type1, ImportExportUnitType a_type2)
        {
            // The object casts keep this operator from calling itself. Only Name and Description
            // are compared, and two nulls are equal.
            if ((object)a_type1 != null && (object)a_type2 != null)
            {
                if ((a_type1.Name == a_type2.Name) && (a_type1.Description == a_type2.Description))
                    return true;
                else return false;
            }
            return ReferenceEquals(a_type1, a_type2);
        }
        public static bool operator !=(ImportExportUnitType a_type1, ImportExportUnitType a_type2)
        {
            return !(a_type1 == a_type2);
        }

        public override bool Equals(object other)
        {
            ImportExportUnitType unitType = other as ImportExportUnitType;
            // unitType == this uses the overload above, so Equals follows the same Name and
            // Description rule.
            if ((object)unitType != null && unitType == this)
                return true;
            else return false;
        }

        /// <summary>
        /// Uses the fields of equality; a null Description or Name throws here.
        /// </summary>
        public override int GetHashCode()
        {
            // With hashes d for Description and n for Name, the result is (17*23 + d)*23 + n. The
            // arithmetic wraps on overflow unless checked arithmetic is enabled.
            int hash = 17;
            hash = hash * 23 + Description.GetHashCode();
            hash = hash * 23 + Name.GetHashCode();
 
            return hash;
        }


        #endregion

        #region Properties

        public string Description { get; set; }

        public string Name { get; set; }

        public string Symbol
        {
            get { return m_strSymbol; }
            set { m_strSymbol = value; }
        }

        public bool Published { get; set; }
        
        public Guid OldID
        {
            get { return m_gOriginalIDInExportedDB; }
            set { m_gOriginalIDInExportedDB = value; }
        }

        public Guid NewID
        {
            get { return m_gNewIDInLocalDB; }
            set { m_gNewIDInLocalDB = value; }
        }

        #endregion
    }
}
