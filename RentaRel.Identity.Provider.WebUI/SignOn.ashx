<%@ WebHandler Language="C#" Class="RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.SignOn" %>
