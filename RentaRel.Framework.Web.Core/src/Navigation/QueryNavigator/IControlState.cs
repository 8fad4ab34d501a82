/*
 * Gives a control a typed, read-write ControlState; the constraint limits T to IPersistedState
 * types, the same type IStateManager loads and saves.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
    public interface IControlState<T> where T : IPersistedState
    {
        T ControlState
        {
            get;
            set;
        }
    }
}
