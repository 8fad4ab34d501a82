<%@ Page Language="C#" MasterPageFile="~/Simple.Master" Inherits="Account.Web.ChangePassword" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:ChangePasswordNavigation ID="m_changePass" runat="server" />
</asp:Content>
