<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="Account.Web.UserAccounts" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.Account" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:UserAccountNavigation ID="m_navigator" runat="server" />
</asp:Content>
