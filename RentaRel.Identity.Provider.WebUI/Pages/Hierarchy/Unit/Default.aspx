<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Hierarchy.Web.Pages.Unit.Default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:UnitNavigationControl ID="m_navigator" runat="server" />
</asp:Content>
