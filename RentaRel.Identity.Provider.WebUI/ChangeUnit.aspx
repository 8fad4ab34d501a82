<%@ Page Language="C#" Inherits="RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.ChangeUnit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>VIP</title></head>
<body>
  <form id="form1" runat="server">
    <asp:DropDownList ID="m_ddlProfileLst" runat="server" />
    <asp:Button ID="m_btCheckProfile" runat="server" />
    <asp:Button ID="m_btBack" runat="server" />
  </form>
</body>
</html>
