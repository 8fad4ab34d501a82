/*
 * Supplies a plain Page implementing IVbpBasePage with fixed answers, so form viewers can run on
 * it in tests. It opens no popup, has no user and no messages control, and is never in design
 * mode.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Guts.Security.User;

namespace RentaRel.Tests.BusinessPlatformFormsWeb
{
  /// <summary>The site's documents page hosting a form or list viewer (not in design mode).</summary>
  internal sealed class DocumentsPage : Page, IVbpBasePage
  {
    /// <summary>
    /// Left empty so that rendering a control outside a server form does not throw; the tests
    /// render the form on its own.
    /// </summary>
    public override void VerifyRenderingInServerForm(Control a_control) { }
    public NameValueCollection QueryString => Request.QueryString;
    public PopupKind PopupKind => PopupKind.None;
    public UserMessagesControl UserMessages => null;
    public EventArgNavigation CurrentNavigationData { get; set; }
    public bool IsDesignMode => false;
    public bool PageRefreshDetected => false;
    public IUserInfo UserInfo => null;
    public bool IsAsynchronous { get; set; }
    public Guid NavigationElementId => Guid.Empty;
  }
}
