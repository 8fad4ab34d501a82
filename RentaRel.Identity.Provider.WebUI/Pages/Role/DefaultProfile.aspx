<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Role.Web.DefaultProfile" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.Role.Profile" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:ProfileNavigation ID="m_ProfileNavigator" runat="server" />
</asp:Content>
