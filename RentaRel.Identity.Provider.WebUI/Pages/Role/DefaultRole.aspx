<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Role.Web.DefaultRole" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.Role.Role" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:RoleNavigation ID="m_RoleNavigator" runat="server" />
</asp:Content>
