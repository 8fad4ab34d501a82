/*
 * Page contract that extends ICustomQueryStringPage with the page's navigation state, its user and
 * user-message control, and rendering modes such as design mode, popup kind and asynchronous
 * handling. CurrentNavigationData and IsAsynchronous can be set, while the other members are
 * read-only.
 */
using System;

using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Configuration;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Guts.Security.User;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IVbpBasePage : ICustomQueryStringPage
    {
        PopupKind PopupKind { get; }

        UserMessagesControl UserMessages { get; }

        EventArgNavigation CurrentNavigationData { get; set; }

        bool IsDesignMode { get; }

        /// <summary>
        /// Determines whether page request is a page refresh.
        /// </summary>
        [Obsolete]
        bool PageRefreshDetected { get; }

        IUserInfo UserInfo { get; }

        bool IsAsynchronous { get; set; }

        Guid NavigationElementId { get; }
    }
}
