<%@ Application Inherits="RentaRel.Scheduler.Web.MvcApplication" Language="C#" %>
