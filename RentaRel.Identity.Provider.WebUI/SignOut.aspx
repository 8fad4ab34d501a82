<%@ Page Language="C#" Inherits="UserIntegration.Web.SignOut" %>
