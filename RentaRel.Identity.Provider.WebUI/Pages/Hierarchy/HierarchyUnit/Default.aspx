<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Hierarchy.Web.Pages.HierarchyUnit.Default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyUnit" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:HierarchyUnitNavigationControl ID="UnitHierarchyNavControl1" runat="server" />
</asp:Content>
