<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="UserIntegration.Web._Default" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <h2><%: Resources_Welcome %></h2>
  <table class="CSS_InfoTable">
    <tr><td><%: Resources_Loged %></td><td><%: UserFullName %></td></tr>
    <tr><td><%: Resources_Login %></td><td><%: UserLogin %></td></tr>
    <tr><td><%: Resources_Roles %></td><td><%: UserRoles %></td></tr>
    <tr><td><%: Resources_LoginDate %></td><td><%: UserLoginDate %></td></tr>
    <tr><td><%: Resources_BadLoginDate %></td><td><%: LastFailureLoginDate %></td></tr>
    <tr><td><%: Resources_PasswordExpirationDate %></td><td class="<%: CssStyleUserPasswordExpirationDate %>"><%: UserPasswordExpirationDate %></td></tr>
  </table>
</asp:Content>
