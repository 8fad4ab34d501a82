/*
 * Query-navigation variant of the navigable control contract. It offers only forward and backward
 * moves, exposed both as EventHandler<QueryArgNavigation> events and as matching methods, plus
 * InitControl. It has no SwitchCurrent or control-state members.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
    public interface ICBaseControl
    {
        event EventHandler<QueryArgNavigation> OnMoveNext;
        event EventHandler<QueryArgNavigation> OnMovePrev;

        string QueryParams { get; set; }

        string Title { get; set; }

        void MoveNext(QueryArgNavigation a_e);

        void MovePrev(QueryArgNavigation a_e);

        void InitControl(QueryArgNavigation a_NavigationArg);
    }
}
