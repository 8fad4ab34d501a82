<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Account.Web.SystemAccounts" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.Account" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:SystemAccountNavigation ID="m_navigator" runat="server" />
</asp:Content>
