<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Attribute.Web._Default" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.Attribute.Attribute" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:AttributeNavigationControl ID="AttributeNavigationControl1" runat="server" />
</asp:Content>
