<%@ Page Language="C#" MasterPageFile="~/Default.Master" Inherits="UserIntegration.Web.Pages.VipModule" %>
<%@ Register TagPrefix="fw" Namespace="RentaRel.Framework.Web.WebControls" Assembly="RentaRel.Framework.Web.WebControls" %>
<asp:Content ContentPlaceHolderID="_mainContentPlaceHolder" runat="server">
  <h2><%: SelectedModuleTitle %></h2>
  <fw:VFrameControl ID="_mVSFrame" runat="server" />
</asp:Content>
