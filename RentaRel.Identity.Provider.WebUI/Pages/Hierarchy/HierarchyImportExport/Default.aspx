<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Hierarchy.Web.Pages.HierarchyImportExport._default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyImportExport" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:HierarchyImportExportNavigationControl ID="HierarchyImportExportNavigationControl1" runat="server" />
</asp:Content>
