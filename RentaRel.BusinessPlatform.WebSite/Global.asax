<%@ Application Inherits="RentaRel.BusinessPlatform.WebSite.Global" Language="C#" %>
