<%@ Page Language="C#" Inherits="RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.AfterLogOn" %>
<!DOCTYPE html>
<html>
<head><title>VIP</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
