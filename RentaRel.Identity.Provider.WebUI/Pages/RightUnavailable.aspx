<%@ Page Language="C#" MasterPageFile="~/Simple.Master" Inherits="UserIntegration.Web.Pages.RightUnavailable" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <asp:Label ID="m_RighUnavaible" runat="server" CssClass="CSS_Error" />
  <asp:Button ID="m_LoginButton" runat="server" PostBackUrl="~/VIP.SignOn" />
</asp:Content>
