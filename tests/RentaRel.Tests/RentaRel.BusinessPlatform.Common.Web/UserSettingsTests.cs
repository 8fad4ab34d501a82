using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformCommonWeb
{
  /// <summary>
  /// Per-user UI settings. Reading and writing them speaks T-SQL to SQL Server, so only the path without a user
  /// runs here.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class UserSettingsTests
  {
    [Fact]
    public void WithoutAUser_TheDefaultsAreGivenAndNothingIsRead()
    {
      ObjectBuilder.RegisterInstance<IUserInfo>(new UserInfo());
      var settings = new BusinessPlatform.Common.Web.UserSettings.UserSettings();

      Assert.Equal("container", settings.GetCorrectContainerClass());
      Assert.Equal(5, settings.GetData("Grid", 5));
    }
  }
}
