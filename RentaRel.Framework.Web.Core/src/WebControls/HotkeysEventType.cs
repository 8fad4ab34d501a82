/*
 * Lower-case names match the DOM keyboard events keydown, keyup and keypress; keydown is the
 * default.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum HotkeysEventType
    {
        keydown,
        keyup,
        keypress
    }
}
