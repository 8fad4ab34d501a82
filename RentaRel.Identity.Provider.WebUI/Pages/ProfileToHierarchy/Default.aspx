<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="ProfileToHierarchy.Web._Default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.ProfileToHierarchy" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:ProfileToUnitNavigation ID="ProfileToUnitNavigation1" runat="server" />
</asp:Content>
