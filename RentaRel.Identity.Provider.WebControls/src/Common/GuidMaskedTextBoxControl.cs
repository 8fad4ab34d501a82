/*
 * A masked text box whose mask has 32 hex placeholders grouped 8-4-4-4-12. Validate checks the
 * entered text against the same GUID layout with a regular expression and returns the resource
 * error message when it does not match.
 */
using System.Text.RegularExpressions;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common.Resources;

namespace RentaRel.Identity.Provider.WebControls.Common
{
    public class GuidMaskedTextBoxControl : MaskedTextBoxControl
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GuidMaskedTextBoxControl()
        {
            // Each H is a hex-digit placeholder. Its dashes match the separators required by the
            // pattern in CheckIfValueIsGuid.
            Mask = "HHHHHHHH-HHHH-HHHH-HHHH-HHHHHHHHHHHH";
        }

        #endregion

        #region public

        /// <summary>
        /// Validate control with guid format.
        /// </summary>
        /// <param name="a_msg">Message from validation</param>
        /// <returns>True if controls value is a guid, otherwise false</returns>
        public bool Validate(out string a_msg)
        {
            // Null or empty text passes. Only non-empty text that fails the pattern produces the
            // error. For example, "" passes and "12-34" fails.
            a_msg = (!string.IsNullOrEmpty(Text) && !CheckIfValueIsGuid(Text))
                                                      ? PolishResources.GuidParseError
                                                      : null;
            return a_msg == null;
        }

        #endregion

        #region private

        /// <summary>
        /// Validate value with guid format.
        /// </summary>
        /// <param name="a_value">A string that represent a guid value.</param>
        /// <returns>True if param is a guid, otherwise false</returns>
        private bool CheckIfValueIsGuid(string a_value)
        {
            // Each brace is optional on its own, so a value with only a closing brace also
            // matches. Hex digits may be upper or lower case. The Regex is created on every call.
            Regex r = new Regex(
               @"^(\{){0,1}[0-9a-fA-F]{8}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{12}(\}){0,1}$",
               RegexOptions.Compiled);

            return r.IsMatch(a_value);
        }
        #endregion
    }
}
