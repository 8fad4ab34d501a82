<%@ Page Language="C#" Inherits="Attribute.Web.Pages.DesignerServiceMock" %>
<!DOCTYPE html>
<html>
<head><title>VIP</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
