/*
 * Exposes a page identifier and a LoadControl event that carries ControlEventArgs to subscribers.
 */
using System;
using System.Web;
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.Navigation
{

    public interface INavigator
    {
        string PageID { get; }

        event EventHandler<ControlEventArgs> LoadControl;
    }
}
