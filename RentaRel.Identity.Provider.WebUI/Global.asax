<%@ Application Inherits="UserIntegration.Web.Global" Language="C#" %>
