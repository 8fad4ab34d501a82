<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="UserIntegration.Web.Pages.Wizard.NewUserWizard" %>
<%@ Register TagPrefix="fw" Namespace="RentaRel.Framework.Web.WebControls" Assembly="RentaRel.Framework.Web.WebControls" %>
<%@ Register TagPrefix="wc" Namespace="RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Wizard" Assembly="RentaRel.Identity.Provider.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <fw:UserMessagesControl ID="_userMessages" runat="server" />
  <wc:NewUserWizardNavigation ID="m_navigator" runat="server" />
</asp:Content>
