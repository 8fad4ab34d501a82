/*
 * Shared helpers for a comma-separated, one-record-per-line import and export format. On export, a
 * subclass escapes commas inside each text field with EscapeSeparator and joins the fields with
 * DataSeparator. It then runs AddEscapeCharacters over the whole line, so carriage returns and
 * line feeds become two-character text and the record stays on one line. On import,
 * RemoveSeparatorEscape restores commas field by field. The Is* methods test whether a raw field
 * is present and parses as a GUID, int or bool, so ValidateEntityData can reject a line before
 * ReadEntityData parses it.
 */
using System;
using System.Text;

namespace Hierarchy.ImportExportStructures
{
    public class ImportExportBase
    {
        #region Constants and Variables
        /// <summary>
        /// Written between fields. A comma inside field text is escaped by EscapeSeparator, so
        /// splitting a line on this character keeps the expected field count.
        /// </summary>
        protected static char DataSeparator = ',';
        #endregion
        #region Operations
        /// <summary>
        /// Runs on the whole joined line, after all fields are appended. CR becomes the two
        /// characters backslash and r, and LF becomes backslash and n, so a multi-line text value
        /// stays on a single record line.
        /// </summary>
        protected void AddEscapeCharacters(StringBuilder a_sbBuilder)
        {
            //Add escape characters
            a_sbBuilder.Replace("\r", "\\r");
            a_sbBuilder.Replace("\n", "\\n");
        }

        /// <summary>
        /// Reverses AddEscapeCharacters. A null argument throws, because Replace is called on it
        /// directly.
        /// </summary>
        public static string RemoveEscapeCharacters(string a_str)
        {
            return a_str.Replace("\\r", "\r").Replace("\\n", "\n");
        }

        /// <summary>
        /// Writes each comma (DataSeparator) inside a text field as "\u002C", so the field stays one field
        /// when the line is split on import; for example "Lis, Ewa" becomes "Lis\u002C Ewa".
        /// </summary>
        protected static string EscapeSeparator(string a_str)
        {
            return a_str?.Replace(",", "\\u002C");
        }

        /// <summary>
        /// Reverses EscapeSeparator on one field of the split line.
        /// </summary>
        protected static string RemoveSeparatorEscape(string a_str)
        {
            return a_str.Replace("\\u002C", ",");
        }

        /// <summary>
        /// A null or malformed string makes the Guid constructor throw, and the catch turns that
        /// into false.
        /// </summary>
        public static bool IsStringGUID(string a_strString)
        {
            bool blnRet = true;

            try
            {
                new Guid(a_strString);
            }
            catch
            {
                blnRet = false;
            }

            return blnRet;
        }

        /// <summary>
        /// int.TryParse reports failure through its return value. Null, empty or out-of-range text
        /// such as 3000000000 gives false.
        /// </summary>
        public static bool IsStringInt(string a_strString)
        {
            bool blnRet = true;

            try
            {
                int nTemp;
                blnRet = int.TryParse(a_strString, out nTemp);
            }
            catch
            {
                blnRet = false;
            }

            return blnRet;
        }

        /// <summary>
        /// Returns false only for null or when ToString throws. Any other value passes, including
        /// an empty string.
        /// </summary>
        public static bool IsObjectString(object a_obj)
        {
            bool blnRet = true;

            if (a_obj == null)
            {
                blnRet = false;
            }
            else
            {
                try
                {
                    a_obj.ToString();
                }
                catch
                {
                    blnRet = false;
                }
            }

            return blnRet;
        }

        /// <summary>
        /// Empty text is rejected before parsing. Otherwise the result is what bool.TryParse gives,
        /// which accepts True or false in any letter case.
        /// </summary>
        public static bool IsStringBool(string a_strString)
        {
            bool blnRet = true;

            if (string.IsNullOrEmpty(a_strString))
            {
                blnRet = false;
            }
            else
            {
                try
                {
                    bool blnTemp;
                    blnRet = bool.TryParse(a_strString, out blnTemp);
                }
                catch
                {
                    blnRet = false;
                }
            }

            return blnRet;
        }
        #endregion
    }
}
