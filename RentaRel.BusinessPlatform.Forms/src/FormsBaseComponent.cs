using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.Forms
{
  /// <summary>
  /// The base of the forms' platform components: the forms cache starts empty with each start and is emptied at
  /// tear-down.
  /// </summary>
  public abstract class FormsBaseComponent : IApplicationComponent
  {
    public virtual void Initialize()
    {
      FormsCache.Shared.Clear();
    }

    public virtual void TearDown()
    {
      FormsCache.Shared.Clear();
    }
  }
}
