<%@ Page Language="C#" Inherits="Role.Web.Pages.ErrorView" %>
<%@ Register TagPrefix="veh" Namespace="VExceptionHandler" Assembly="RentaRel.Framework.AuthorizationProviders.Impl.Web" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>VIP</title><style id="_vehStyle" runat="server"></style></head>
<body>
  <form id="form1" runat="server">
    <veh:ExceptionHandler ID="m_ctlError" runat="server" />
  </form>
</body>
</html>
