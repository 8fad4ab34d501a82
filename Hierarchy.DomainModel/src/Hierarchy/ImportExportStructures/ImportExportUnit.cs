/*
 * Carries one unit as a fourteen-field line: OldID, Name, Description, Ident, SecondIdent, City,
 * Street, StreetNo, ZipCode, Active, Published, the unit type's OldID GUID, UniqueID and MergedTo.
 * The constructor from Unit copies the domain object and flattens its Address into four strings.
 * WriteEntityData emits the line, ValidateEntityData checks a split field array, and
 * ReadEntityData rebuilds the object, all three by the same index order. Text fields have commas
 * escaped on write and restored on read. NewID is not part of the line.
 */
using System;
using System.Linq;
using System.Text;

using Hierarchy.DomainModel;

namespace Hierarchy.ImportExportStructures
{
    public class ImportExportUnit : ImportExportBase, IImportExportMethods
    {
        #region Variables
        /// <summary>
        /// ZipCode, Published, UniqueID and NewID have explicit backing fields. WriteEntityData and
        /// ReadEntityData use these fields directly, bypassing the properties, which only forward
        /// to them.
        /// </summary>
        private string m_strZipCode;

        private bool m_bPublished;

        private Guid m_gUniqueID;

        /// <summary>
        /// Backs NewID. It stays 0 until something assigns NewID.
        /// </summary>
        private int m_nNewIDInLocalDB = 0;
        #endregion
        #region Constructor
        /// <summary>
        /// Every string starts empty rather than null, and UnitType starts as an empty
        /// ImportExportUnitType. This keeps Name and UnitType non-null for GetHashCode.
        /// </summary>
        public ImportExportUnit()
        {
            this.Name = string.Empty;
            this.Description = string.Empty;
            this.Ident = string.Empty;
            this.SecondIdent = string.Empty;
            this.City = string.Empty;
            this.Street = string.Empty;
            this.StreetNo = string.Empty;
            this.m_strZipCode = string.Empty;
            this.Active = false;
            this.m_bPublished = false;
            this.UnitType = new ImportExportUnitType();
            this.m_gUniqueID = Guid.Empty;
            this.MergedTo = 0;
            this.OldID = 0;
            this.m_nNewIDInLocalDB = 0;
        }

        /// <summary>
        /// PrimaryId maps to Ident, SecondaryId to SecondIdent and MasterUnitAfterMerge to
        /// MergedTo. A null Address gives four empty address strings instead of throwing.
        /// </summary>
        public ImportExportUnit(Unit a_unit)
        {
            this.Name = a_unit.Name;
            this.Description = a_unit.Description;
            this.Ident = a_unit.PrimaryId;
            this.SecondIdent = a_unit.SecondaryId;
            if (null != a_unit.Address)
            {
                this.City = a_unit.Address.City;
                this.Street = a_unit.Address.Street;
                this.StreetNo = a_unit.Address.StreetNo;
                this.m_strZipCode = a_unit.Address.ZipCode;
            }
            else
            {
                this.City = string.Empty;
                this.Street = string.Empty;
                this.StreetNo = string.Empty;
                this.m_strZipCode = string.Empty;
            }
            this.Active = a_unit.Active;
            this.m_bPublished = a_unit.Published;
            this.UnitType = new ImportExportUnitType(a_unit.UnitType);
            this.m_gUniqueID = a_unit.UniqueId;
            this.MergedTo = a_unit.MasterUnitAfterMerge;
            this.OldID = a_unit.Id;
            this.m_nNewIDInLocalDB = 0;
        }
        #endregion
        #region Properties
        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string Ident
        {
            get;
            set;
        }

        public string SecondIdent
        {
            get;
            set;
        }

        public string City
        {
            get;
            set;
        }

        public string Street
        {
            get;
            set;
        }

        public string StreetNo
        {
            get;
            set;
        }

        public string ZipCode
        {
            get
            {
                return this.m_strZipCode;
            }

            set
            {
                this.m_strZipCode = value;
            }
        }

        public bool Active
        {
            get;
            set;
        }

        public bool Published
        {
            get
            {
                return this.m_bPublished;
            }

            set
            {
                this.m_bPublished = value;
            }
        }

        public ImportExportUnitType UnitType
        {
            get;
            set;
        }

        public Guid UniqueID
        {
            get
            {
                return this.m_gUniqueID;
            }

            set
            {
                this.m_gUniqueID = value;
            }
        }

        public int MergedTo
        {
            get;
            set;
        }

        public int OldID
        {
            get;
            set;
        }

        public int NewID
        {
            get
            {
                return this.m_nNewIDInLocalDB;
            }
            set
            {
                this.m_nNewIDInLocalDB = value;
            }
        }
        #endregion
        #region IImportExportMethods Members
        /// <summary>
        /// Reads indexes 0 to 13. Indexes 1 to 8 only need to be non-null, 0 and 13 must be ints, 9
        /// and 10 must be bools, and 11 and 12 must be GUIDs. An empty MergedTo field fails, so 0
        /// has to be written as text, and WriteEntityData does that.
        /// </summary>
        public static bool ValidateEntityData(object[] a_oData)
        {
            //Test if data is object
            if (!IsObjectString(a_oData[0]) ||
                !IsStringInt(a_oData[0].ToString())) //ID
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[1])) //Name
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[2])) //Description
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[3])) //PrimaryID
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[4])) //SecondaryID
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[5])) //City
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[6])) //Street
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[7])) //StreetNo
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[8])) //ZipCode
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[9]) ||
                !IsStringBool(a_oData[9].ToString())) //Active
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[10]) ||
                !IsStringBool(a_oData[10].ToString())) //Published
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[11]) ||
                !IsStringGUID(a_oData[11].ToString())) //Old UnitType
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[12]) ||
                !IsStringGUID(a_oData[12].ToString())) //Old UnitId
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[13]) ||
                !IsStringInt(a_oData[13].ToString())) //Merged unit id
            {
                return false;
            }

            return true;
        }

        public string WriteEntityData()
        {
            StringBuilder sbBuilder = new StringBuilder();
            sbBuilder.Append(this.OldID); //Set ID

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(Name)); //Set name

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(Description)); //Set description

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(Ident)); //Set identifier

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(SecondIdent)); //Set second identifier

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(City)); //Set city property

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(Street)); //Set street property

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(StreetNo)); //Set streetNo property

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(this.m_strZipCode)); //Set zipcode property

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(Active); //Set active property

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(this.m_bPublished); //Set published property

            sbBuilder.Append(DataSeparator);
            // Only the unit type's OldID is written, not the whole type.
            sbBuilder.Append(this.UnitType.OldID); //Set unitid

            sbBuilder.Append(DataSeparator);
            // Guid's default ToString writes 32 hex digits in hyphenated groups, which the Guid
            // constructor parses back on read.
            sbBuilder.Append(this.m_gUniqueID); //Set uniqueid

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(this.MergedTo);

            //Add escape characters
            this.AddEscapeCharacters(sbBuilder);

            return sbBuilder.ToString();
        }

        /// <summary>
        /// Run ValidateEntityData first, because int.Parse, bool.Parse and the Guid constructor
        /// throw on bad text. NewID stays 0.
        /// </summary>
        public static ImportExportUnit ReadEntityData(object[] a_oData)
        {
            ImportExportUnit importUnit = new ImportExportUnit();

            importUnit.OldID = int.Parse(a_oData[0].ToString());
            importUnit.Name = RemoveSeparatorEscape(a_oData[1].ToString());
            importUnit.Description = RemoveSeparatorEscape(a_oData[2].ToString());
            importUnit.Ident = RemoveSeparatorEscape(a_oData[3].ToString());
            importUnit.SecondIdent = RemoveSeparatorEscape(a_oData[4].ToString());
            importUnit.City = RemoveSeparatorEscape(a_oData[5].ToString());
            importUnit.Street = RemoveSeparatorEscape(a_oData[6].ToString());
            importUnit.StreetNo = RemoveSeparatorEscape(a_oData[7].ToString());
            importUnit.m_strZipCode = RemoveSeparatorEscape(a_oData[8].ToString());
            importUnit.Active = bool.Parse(a_oData[9].ToString());
            importUnit.m_bPublished = bool.Parse(a_oData[10].ToString());
            // Replaces the constructor's UnitType with a fresh one, and only its OldID is filled
            // from the line.
            importUnit.UnitType = new ImportExportUnitType();
            importUnit.UnitType.OldID = new Guid(a_oData[11].ToString());
            importUnit.m_gUniqueID = new Guid(a_oData[12].ToString());
            importUnit.MergedTo = int.Parse(a_oData[13].ToString());

            return importUnit;
        }
        #endregion
        #region Operator Overload
        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise Name, UniqueID and UnitType must all
        /// match, with UnitType compared through == on ImportExportUnitType.
        /// </summary>
        public static bool operator ==(ImportExportUnit a_unit1, ImportExportUnit a_unit2)
        {
            if ((null == (object)a_unit1) || (null == (object)a_unit2))
            {
                return ((object)a_unit1 == (object)a_unit2);
            }

            return ((a_unit1.Name == a_unit2.Name) &&
                    (a_unit1.UniqueID == a_unit2.UniqueID) &&
                    (a_unit1.UnitType == a_unit2.UnitType));
        }

        /// <summary>
        /// Negates ==, so it is true when exactly one side is null.
        /// </summary>
        public static bool operator !=(ImportExportUnit a_unit1, ImportExportUnit a_unit2)
        {
            return !(a_unit1 == a_unit2);
        }

        /// <summary>
        /// A null argument, or one that is not an ImportExportUnit, gives false through the as
        /// cast.
        /// </summary>
        public override bool Equals(object other)
        {
            ImportExportUnit otherUnit = other as ImportExportUnit;
            return ((null != (object)otherUnit) && (otherUnit == this));
        }

        /// <summary>
        /// Hashes the fields used by equality; a null Name or UnitType throws here.
        /// </summary>
        public override int GetHashCode()
        {
            // Wraps on overflow. UnitType contributes its own GetHashCode, which has to agree with
            // its == for Equals and hashing to stay consistent.
            int hash = 17;
            hash = hash * 23 + this.Name.GetHashCode();
            hash = hash * 23 + this.UnitType.GetHashCode();
            hash = hash * 23 + this.UniqueID.GetHashCode();

            return hash;
        }
        #endregion
    }
}
