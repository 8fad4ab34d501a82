using System.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.Errors;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.UserMessages.Common;

namespace RentaRel.BusinessPlatform.Common.Web
{
  /// <summary>
  /// The common web layer in the web applications: a user message goes to the page of the current request (each
  /// page is a <see cref="Controls.BasePage"/>), and the controls' scripts name the client's handler of failed
  /// asynchronous calls.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.CommonWeb, PlatformElementType.WebComponent, ApplicationComponentSource.Unknown)]
  public sealed class CommonWebComponent : IApplicationComponent
  {
    public void Initialize()
    {
      ObjectBuilder.RegisterFactory<IMessageManager>(a_container => HttpContext.Current?.Handler as IMessageManager);
      ObjectBuilder.RegisterType<IAjaxExceptionHandler, AjaxExceptionHandler>(Scope.Singleton);
    }

    public void TearDown()
    {
    }
  }
}
