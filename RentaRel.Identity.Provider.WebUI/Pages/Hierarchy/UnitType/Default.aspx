<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Hierarchy.Web.Pages.UnitType.Default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.HierarchyModule.UnitType" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:UnitTypeNavigationControl ID="UnitTypeNavControl1" runat="server" />
</asp:Content>
