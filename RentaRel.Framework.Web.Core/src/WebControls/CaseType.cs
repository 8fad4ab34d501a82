/*
 * Text casing choices; None is zero, so no casing is the default.
 */
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum CaseType
    {
        None,
        Upper,
        Lower,
        CapitalizeAllWords,
        CapitalizeFirstWord
    }
}
