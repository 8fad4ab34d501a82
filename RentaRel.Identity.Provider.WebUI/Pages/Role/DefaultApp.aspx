<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Role.Web.DefaultApp" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.Role.Application" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:AppNavigation ID="m_AppNavigator" runat="server" />
</asp:Content>
