using System.Linq;
using System.Text;

using Hierarchy.DomainModel;

namespace Hierarchy.ImportExportStructures
{
    /// <summary>
    /// Import and export form of a person as six fields: OldID, PrimaryId, FirstName, LastName,
    /// Login, IsRemoved.
    /// </summary>
    public class ImportExportPerson : ImportExportBase, IImportExportMethods
    {
        #region Constructor
        /// <summary>
        /// Empty strings rather than nulls keep GetHashCode and writing free of null references.
        /// </summary>
        public ImportExportPerson()
        {
            this.OldID = 0;
            this.PrimaryId = string.Empty;
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
            this.Login = string.Empty;
            this.IsRemoved = false;
            this.NewID = 0;
        }

        /// <summary>
        /// Takes OldID from the source person's Id; NewID starts at 0 until the local id is known.
        /// </summary>
        public ImportExportPerson(Person a_person)
        {
            this.OldID = a_person.Id;
            this.PrimaryId = a_person.PrimaryId;
            this.FirstName = a_person.FirstName;
            this.LastName = a_person.LastName;
            this.Login = a_person.Login;
            this.IsRemoved = a_person.IsRemoved;
            this.NewID = 0;
        }
        #endregion
        #region Properties
        public string PrimaryId
        {
            get;
            set;
        }

        public string FirstName
        {
            get;
            set;
        }

        public string LastName
        {
            get;
            set;
        }

        public string Login
        {
            get;
            set;
        }

        public bool IsRemoved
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
        /// Expects at least six items; only the first field must be an int and the last must be a
        /// bool.
        /// </summary>
        public static bool ValidateEntityData(object[] data)
        {
            //Test if data is object
            if (!IsObjectString(data[0]) ||
                !IsStringInt(data[0].ToString())) //OldID
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(data[1])) //PrimaryID
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(data[2])) //FirstName
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(data[3])) //LastName
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(data[4])) //Login
            {
                return false;
            }

            //Test if data is object
            if (!IsObjectString(data[5]) ||
                !IsStringBool(data[5].ToString())) //IsRemoved
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Field order must match ReadEntityData and ValidateEntityData. A comma inside a text
        /// field is escaped, so it does not shift the later fields.
        /// </summary>
        public string WriteEntityData()
        {
            StringBuilder sbBuilder = new StringBuilder();

            sbBuilder.Append(this.OldID); //Set ID

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(this.PrimaryId)); //Set primary id

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(this.FirstName)); //Set first name

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(this.LastName)); //Set last name

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(EscapeSeparator(this.Login)); //Set login

            sbBuilder.Append(DataSeparator);
            sbBuilder.Append(this.IsRemoved); //Set IsRemoved property

            //Add escape characters
            this.AddEscapeCharacters(sbBuilder);

            return sbBuilder.ToString();
        }

        /// <summary>
        /// Text fields are taken as they are, with no trimming; only escaped commas are turned back
        /// into commas.
        /// </summary>
        public static ImportExportPerson ReadEntityData(object[] a_oData)
        {
            //Create person
            ImportExportPerson importPerson = new ImportExportPerson();

            //From entities text file, created by ORM tool, read data about person and fill info into ImportExportPerson entity.
            importPerson.OldID = int.Parse(a_oData[0].ToString());
            importPerson.PrimaryId = RemoveSeparatorEscape(a_oData[1].ToString());
            importPerson.FirstName = RemoveSeparatorEscape(a_oData[2].ToString());
            importPerson.LastName = RemoveSeparatorEscape(a_oData[3].ToString());
            importPerson.Login = RemoveSeparatorEscape(a_oData[4].ToString());
            importPerson.IsRemoved = bool.Parse(a_oData[5].ToString());

            return importPerson;
        }
        #endregion
        #region Operator Overload
        /// <summary>
        /// Equality uses Login, FirstName and LastName only, so two records with different ids can
        /// be equal.
        /// </summary>
        public static bool operator ==(ImportExportPerson a_person1, ImportExportPerson a_person2)
        {
            if (null == (object)a_person1 || null == (object)a_person2)
            {
                return ((object)a_person1 == (object)a_person2);
            }

            return ((a_person1.Login == a_person2.Login) &&
                    (a_person1.FirstName == a_person2.FirstName) &&
                    (a_person1.LastName == a_person2.LastName));
        }

        /// <summary>
        /// Returns true when only one side is null.
        /// </summary>
        public static bool operator !=(ImportExportPerson a_person1, ImportExportPerson a_person2)
        {
            return !(a_person1 == a_person2);
        }

        public override bool Equals(object other)
        {
            ImportExportPerson otherPerson = other as ImportExportPerson;
            return ((null != (object)otherPerson) && (otherPerson == this));
        }

        /// <summary>
        /// Includes only the fields used by equality; a null string field throws here.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.FirstName.GetHashCode();
            hash = hash * 23 + this.LastName.GetHashCode();
            hash = hash * 23 + this.Login.GetHashCode();

            return hash;
        }
        #endregion
    }
}
