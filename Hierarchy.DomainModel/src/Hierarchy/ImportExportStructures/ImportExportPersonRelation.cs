/*
 * Links two persons within one hierarchy as a three-field line: HierarchyID, the Master's OldID
 * and the Slave's OldID. Only the persons' OldIDs are written. A relation read back therefore
 * holds persons whose OldID is set and whose other fields keep their empty defaults. A relation
 * without a Master writes an empty middle field, and reading maps that empty field to Master.OldID
 * 0. Validation, writing and reading share the same index order.
 */
using System.Linq;
using System.Text;

using Hierarchy.DomainModel;

namespace Hierarchy.ImportExportStructures
{
    public class ImportExportPersonRelation : ImportExportBase, IImportExportMethods
    {
        #region Constructor
        public ImportExportPersonRelation()
        {
            this.Master = new ImportExportPerson();
            this.Slave = new ImportExportPerson();
            this.HierarchyID = 0;
        }

        /// <summary>
        /// Master may be null and is kept as null. Slave and Hierarchy are dereferenced without a
        /// check, so a null one throws.
        /// </summary>
        public ImportExportPersonRelation(Relation<Person> a_personRelation)
        {
            if (null != a_personRelation.Master)
            {
                this.Master = new ImportExportPerson(a_personRelation.Master);
            }
            else
            {
                this.Master = null;
            }
            this.Slave = new ImportExportPerson(a_personRelation.Slave);
            this.HierarchyID = a_personRelation.Hierarchy.Id;
        }
        #endregion
        #region Properties
        public ImportExportPerson Master
        {
            get;
            set;
        }

        public ImportExportPerson Slave
        {
            get;
            set;
        }

        public int HierarchyID
        {
            get;
            set;
        }
        #endregion
        #region IImportExportMethods Membersx
        /// <summary>
        /// Index 1 may be empty (no Master) or an int, and indexes 0 and 2 must be ints. For
        /// example, {"3","","17"} and {"3","8","17"} pass, while {"3","x","17"} fails at index 1.
        /// </summary>
        public static bool ValidateEntityData(object[] a_oData)
        {
            //Test if data is object
            if (!IsObjectString(a_oData[0]) ||
                !IsStringInt(a_oData[0].ToString())) //HierarchyID
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[1]) ||
                ((!IsStringInt(a_oData[1].ToString())) && (!string.IsNullOrEmpty(a_oData[1].ToString())))) //Master old id
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(a_oData[2]) ||
                !IsStringInt(a_oData[2].ToString())) //Slave old id
            {
                return false;
            }

            return true;
        }

        public string WriteEntityData()
        {
            StringBuilder sbBuilder = new StringBuilder();

            sbBuilder.Append(this.HierarchyID); //Set hierarchy id

            sbBuilder.Append(DataSeparator);
            // With no Master the middle field is empty. For example, HierarchyID 3 with Slave 17
            // gives 3,,17.
            if (null != (object)this.Master)
            {
                sbBuilder.Append(this.Master.OldID); //Set person id
            }
            else
            {
                sbBuilder.Append(""); //Set person id as empty string
            }

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(this.Slave.OldID); //Set person id

            //Add escape characters
            this.AddEscapeCharacters(sbBuilder);

            return sbBuilder.ToString();
        }

        /// <summary>
        /// The default constructor has already created Master and Slave, so only their OldIDs are
        /// filled in here.
        /// </summary>
        public static ImportExportPersonRelation ReadEntityData(object[] a_oData)
        {
            //Create person relation
            ImportExportPersonRelation importPersonRelation = new ImportExportPersonRelation();

            //From entities text file, created by ORM tool, read data about person relation and fill info into ImportExportPersonRelation entity.
            importPersonRelation.HierarchyID = int.Parse(a_oData[0].ToString());
            // A null or empty middle field gives 0. A Master object therefore exists after reading
            // even when the line was written without one.
            importPersonRelation.Master.OldID = ((a_oData[1] != null) && (!string.IsNullOrEmpty(a_oData[1].ToString())) ? int.Parse(a_oData[1].ToString()) : 0);
            importPersonRelation.Slave.OldID = int.Parse(a_oData[2].ToString());

            return importPersonRelation;
        }
        #endregion
        #region Operator Overload
        /// <summary>
        /// Master and Slave are compared with ImportExportPerson's ==, which looks at Login,
        /// FirstName and LastName, not OldID. Two null Masters count as equal there.
        /// </summary>
        public static bool operator ==(ImportExportPersonRelation a_relation1, ImportExportPersonRelation a_relation2)
        {
            if ((null == (object)a_relation1) ||
                (null == (object)a_relation2))
            {
                return ((object)a_relation1 == (object)a_relation2);
            }
            return ((a_relation1.Master == a_relation2.Master) && (a_relation1.Slave == a_relation2.Slave) && (a_relation1.HierarchyID == a_relation2.HierarchyID));
        }

        public static bool operator !=(ImportExportPersonRelation a_relation1, ImportExportPersonRelation a_relation2)
        {
            return !(a_relation1 == a_relation2);
        }

        public override bool Equals(object other)
        {
            ImportExportPersonRelation otherRelation = other as ImportExportPersonRelation;
            return ((null != (object)otherRelation) && (otherRelation == this));
        }

        /// <summary>
        /// A null Master, as in a root relation, adds 0 instead of its hash.
        /// </summary>
        public override int GetHashCode()
        {
            // Each step multiplies by 23 and adds, and the result wraps on overflow in the default
            // unchecked context.
            int hash = 17;
            hash = hash * 23 + (null != (object)this.Master ? this.Master.GetHashCode() : 0);
            hash = hash * 23 + this.Slave.GetHashCode();
            hash = hash * 23 + (int)this.HierarchyID;

            return hash;
        }
        #endregion
    }
}
