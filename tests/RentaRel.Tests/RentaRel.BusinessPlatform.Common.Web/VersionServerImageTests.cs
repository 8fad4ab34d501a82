/*
 * Checks the virtual path built for a stored user image. The path joins the images folder, the
 * image id and its type as the extension, then adds a fixed v query value that the test expects
 * for the bytes 1, 2, 3.
 */
using System;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformCommonWeb
{
  /// <summary>
  /// The user images kept in the version server, as the site links them.
  /// </summary>
  public class VersionServerImageTests
  {
    [Fact]
    public void ImageUrlCarriesTheTypeAndAHashOfTheStoredBytes()
    {
      var server = new InMemoryVersionServer();
      var id = Guid.NewGuid();
      server.Save(new VersionInfo { Id = new VersionId(id), Name = "logo", Type = "png", Path = "/Images" }, new byte[] { 1, 2, 3 });
      // The same in-memory server is registered as both the service and the browser, so either
      // lookup reaches the saved image.
      ObjectBuilder.RegisterInstance<IVersionServerService>(server);
      ObjectBuilder.RegisterInstance<IVersionServerBrowser>(server);

      Assert.Equal("~/Images/UserDynamicImages/" + id + ".png?v=5289df73", WebUtility.GetVirtualPathForImageId(id));
    }
  }
}
