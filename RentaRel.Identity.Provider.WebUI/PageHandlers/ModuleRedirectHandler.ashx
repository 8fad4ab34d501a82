<%@ WebHandler Language="C#" Class="UserIntegration.Web.PageHandlers.ModuleRedirectHandler" %>
