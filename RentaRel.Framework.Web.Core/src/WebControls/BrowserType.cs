/*
 * Five named browsers plus Unknown; MSIE, the zero value, is the default.
 */
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum BrowserType
    {
        MSIE,
        Firefox,

        Chrome,

        Safari,  

        Opera,

        Unknown
    }

    
}
