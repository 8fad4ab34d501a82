<%@ Page Language="C#" Inherits="UserIntegration.Web.Pages.Redirect.Error" %>
<%@ Register TagPrefix="veh" Namespace="VExceptionHandler" Assembly="RentaRel.Framework.AuthorizationProviders.Impl.Web" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>VIP</title></head>
<body>
  <form id="form1" runat="server">
    <veh:ExceptionHandler ID="m_ctlError" runat="server" />
  </form>
</body>
</html>
