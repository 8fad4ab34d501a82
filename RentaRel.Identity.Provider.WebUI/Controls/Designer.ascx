<%@ Control Language="C#" Inherits="Attribute.Web.Controls.Designer" %>
<h3><%: Title %></h3>
<iframe src="<%: ResolveUrl("~/Pages/Attribute/DesignerServiceMock.aspx?What=AttributesList&ObjectType=" + _objectType) %>" style="width:100%;height:400px"></iframe>
<asp:Button ID="back" runat="server" OnClick="back_Click" CssClass="CSS_Button" />
