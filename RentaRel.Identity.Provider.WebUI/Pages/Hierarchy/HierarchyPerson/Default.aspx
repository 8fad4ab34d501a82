<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Hierarchy.Web.Pages.HierarchyPerson._default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:HierarchyPersonNavigationControl ID="HierarchyPersonNavigationControl1" runat="server" />
</asp:Content>
