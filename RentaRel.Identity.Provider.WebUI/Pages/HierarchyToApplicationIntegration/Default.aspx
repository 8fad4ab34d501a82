<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="HierarchyToApplicationIntegration.Web._Default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:NavigationControl ID="m_navigator" runat="server" />
</asp:Content>
