/*
 * Exercises the attribute designer's page methods end to end. Each test instance inserts an
 * attribute object type of its own, keyed by a fresh GUID, posts layouts for that type through the
 * shared admin browser, and deletes the type on dispose. SaveState builds its JSON body by hand,
 * so the layout string is escaped before it is embedded. One test saves a layout and reads it back
 * through GetLayout; the other checks both the error answer and that no layout row was written.
 */
using System;
using System.Web;
using Attribute.ServiceLayer.Utils;
using Attribute.ServiceLayer.Utils.Designer;
using RentaRel.Tests.Account;
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.IdentityProviderSite
{
  /// <summary>The attribute designer's page methods (DesignerServiceMock.aspx), called with JSON as its client script calls them.</summary>
  public class AttributeDesignerTests : IClassFixture<AdminBrowser>, IDisposable
  {
    private const string PAGE = "Pages/Attribute/DesignerServiceMock.aspx/";
    private readonly AdminBrowser m_browser;
    private readonly Guid m_type = Guid.NewGuid();

    public AttributeDesignerTests(AdminBrowser a_browser)
    {
      m_browser = a_browser;
      // The type name is "d" plus the first eight hex digits of the GUID, so repeated or parallel
      // runs do not collide. The same value also serves as the description.
      VipBackEnd.Execute("INSERT INTO AttributeObjectType (AOT_OBJECT_TYPE, AOT_TYPE_NAME, AOT_DESCRIPTION) VALUES (@p0, @p1, @p1)", m_type, "d" + m_type.ToString("N").Substring(0, 8));
    }

    // The attribute page's type grid shows its first page only: the types go with their layouts.
    public void Dispose() => VipBackEnd.Execute("DELETE FROM AttributeObjectType WHERE AOT_OBJECT_TYPE = @p0", m_type);

    private SiteResponse SaveState(string a_layout) =>
      m_browser.PostJson(PAGE + "SaveState", $"{{\"type\":\"{m_type}\",\"serializedLayout\":\"{HttpUtility.JavaScriptStringEncode(a_layout)}\"}}");

    [Fact]
    public void SavesALayoutAndLoadsItBack()
    {
      var group = new GroupingElement("Biuro");
      group.Columns.Add(new Column());
      group.Columns[0].Attributes.Add(new AttributeInfo("Pokoj"));
      var layout = new Layout();
      layout.Elements.Add(group);

      Assert.Equal(200, SaveState(Serializer.Serialize(layout)).Status);

      // GetLayout is asked only for the type, so it answers with the layout just saved for this
      // instance's type.
      string loaded = m_browser.PostJson(PAGE + "GetLayout", $"{{\"type\":\"{m_type}\"}}").Body;
      Assert.Contains("\"GroupName\":\"Biuro\"", loaded);
      Assert.Contains("\"Name\":\"Pokoj\"", loaded);
    }

    [Fact]
    public void RefusesALayoutThatIsNoLayoutAndStoresNothing()
    {
      SiteResponse refused = SaveState("<layout><elements>");

      Assert.Equal(500, refused.Status);
      Assert.Contains("Designer Error", refused.Body);
      // The join on AOT_OBJECT_TYPE limits the count to this test's type, so zero shows that the
      // refused save stored nothing. The expected value is a long because PostgreSQL's count(*) is
      // a bigint.
      Assert.Equal(0L, VipBackEnd.Scalar("SELECT count(*) FROM AttributesLayout JOIN AttributeObjectType ON AOT_ID = AL_OBJECT_TYPE_ID WHERE AOT_OBJECT_TYPE = @p0", m_type));
    }
  }
}
