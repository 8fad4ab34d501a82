<%@ Page Language="C#" Inherits="RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.LogOn" %>
<%@ Register TagPrefix="vip" Namespace="RentaRel.Framework.AuthorizationProviders.Impl.Web.CommonControls" Assembly="RentaRel.Framework.AuthorizationProviders.Impl.Web" %>
<%@ Register TagPrefix="fw" Namespace="RentaRel.Framework.Web.WebControls" Assembly="RentaRel.Framework.Web.WebControls" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>VIP</title></head>
<body>
  <form id="form1" runat="server">
    <fw:PageValidatorSummaryExt ID="m_PagevalidatorsummaryText" runat="server" />
    <fw:EmptyControl ID="m_emptyControl" runat="server" />
    <vip:LogOnControl ID="m_logOnControl" runat="server" OnLoggedIn="LogOnControlLoggedIn" OnLoginError="LogOnControlLogginError" />
    <div style="display:none" runat="server"><asp:Literal ID="m_defaultCredentialsInfo" runat="server" /></div>
  </form>
</body>
</html>
