/*
 * Carries one hierarchy as a four-field line: OldID, Name, Published, Active. WriteEntityData
 * produces the line. ValidateEntityData checks an already split field array, and ReadEntityData
 * turns that array back into an object. All three use the same index order, so they must change
 * together. OldID carries the identifier from the exporting side, and NewID is not part of the
 * line. Equality and hashing use Name alone.
 */
using System.Linq;
using System.Text;

namespace Hierarchy.ImportExportStructures
{
    public class ImportExportHierarchy : ImportExportBase, IImportExportMethods
    {
        #region Variables
        /// <summary>
        /// Activated of this hierarchy.
        /// </summary>
		private bool? m_bActivated;
        #endregion
        #region Constructor
        /// <summary>
        /// Starts with an empty Name and both flags false, so a new instance writes a line that
        /// ValidateEntityData accepts.
        /// </summary>
        public ImportExportHierarchy()
        {
            this.Name = string.Empty;
            this.Published = false;
            this.m_bActivated = false;
            this.OldID = 0;
            this.NewID = 0;			
        }

        /// <summary>
        /// NewID keeps its default 0. A null published or activated value is stored as null.
        /// </summary>
        public ImportExportHierarchy(string a_strName, bool? a_bPublished, bool? a_bActivated, int a_nOriginalIDInExportedDB)
        {
            this.Name = a_strName;
            this.Published = a_bPublished;
            this.m_bActivated = a_bActivated;
            this.OldID = a_nOriginalIDInExportedDB;
        }
        #endregion
        #region Properties
        public string Name
        {
            get;
            set;
        }

        public bool? Active
        {
            get
            {
                return this.m_bActivated;
            }

            set
            {
                this.m_bActivated = value;
            }
        }

        public bool? Published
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
            get;
            set;
        }
        #endregion
        #region IImportExportMethods Members
        /// <summary>
        /// Reads indexes 0 to 3, so a shorter array throws IndexOutOfRangeException. Index 1 only
        /// needs to be non-null, and indexes 0, 2 and 3 must parse as int, bool and bool. For
        /// example, {"12","Sales","True","False"} passes, while {"12","Sales","","False"} fails at
        /// index 2.
        /// </summary>
        public static bool ValidateEntityData(object[] a_oData)
        {
            //Test if data is object
            if (!IsObjectString(a_oData[0]) ||
                !IsStringInt(a_oData[0].ToString())) //OldID
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[1])) //Name
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[2]) ||
                !IsStringBool(a_oData[2].ToString())) //Published
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[3]) ||
                !IsStringBool(a_oData[3].ToString())) //Active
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
            sbBuilder.Append(EscapeSeparator(this.Name)); //Set name

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(this.Published); //Set published property

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(this.m_bActivated); //Set activated property

            //Add escape characters
            this.AddEscapeCharacters(sbBuilder);

            return sbBuilder.ToString();
        }

        /// <summary>
        /// Call this only after ValidateEntityData returned true, because int.Parse and bool.Parse
        /// throw on bad text. NewID is not set and stays 0 from the constructor.
        /// </summary>
        public static ImportExportHierarchy ReadEntityData(object[] a_oData)
        {
            //Create hierarchy
            ImportExportHierarchy importHierarchy = new ImportExportHierarchy();

            //From entities text file, created by ORM tool, read data about hierarchy and fill info into ImportExportHierarchy entity.
            importHierarchy.OldID = int.Parse(a_oData[0].ToString());
            importHierarchy.Name = RemoveSeparatorEscape(a_oData[1].ToString());
            importHierarchy.Published = bool.Parse(a_oData[2].ToString());
            importHierarchy.Active = bool.Parse(a_oData[3].ToString());

            return importHierarchy;
        }
        #endregion
        #region Operator Overload
        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise only Name is compared, ordinally and
        /// case-sensitively, so records with the same Name but different IDs or flags are equal.
        /// </summary>
        public static bool operator ==(ImportExportHierarchy a_hierarchy1, ImportExportHierarchy a_hierarchy2)
        {
            if (null == (object)a_hierarchy1 || null == (object)a_hierarchy2)
            {

                return (null == (object)a_hierarchy1 && null == (object)a_hierarchy2);
            }

            return (a_hierarchy1.Name == a_hierarchy2.Name);
        }

        /// <summary>
        /// Handles the null cases itself, then negates ==, so exactly one null side gives true.
        /// </summary>
        public static bool operator !=(ImportExportHierarchy a_hierarchy1, ImportExportHierarchy a_hierarchy2)
        {
            if ((null == (object)a_hierarchy1) || (null == (object)a_hierarchy2))
            {

                return !((null == (object)a_hierarchy1) && (null == (object)a_hierarchy2));
            }

            return !(a_hierarchy1 == a_hierarchy2);
        }

        public override bool Equals(object other)
        {
            ImportExportHierarchy otherHierarchy = other as ImportExportHierarchy;
            return ((null != (object)otherHierarchy) && (otherHierarchy == this));
        }

        /// <summary>
        /// Uses only Name, to agree with ==, and a null Name throws here. For example, the result
        /// is 17 * 23 = 391 plus the hash of Name, wrapping on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.Name.GetHashCode();

            return hash;
        }
        #endregion
    }
}
