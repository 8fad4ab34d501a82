<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="UserIntegration.Web.Pages.Report.Events" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Report" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <wc:NavigationControl ID="m_navigator" runat="server" />
</asp:Content>
