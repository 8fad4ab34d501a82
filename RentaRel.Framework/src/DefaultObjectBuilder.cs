using Unity;

namespace RentaRel.Framework
{
  /// <summary>
  /// Registers defaults in ObjectBuilder's container: a type is registered only if nothing is
  /// registered for it yet, so an earlier registration wins.
  /// </summary>
  public static class DefaultObjectBuilder
  {
    public static void RegisterType<TFrom, TTo>() where TTo : TFrom
    {
      if (!ObjectBuilder.CurrentContainer.IsRegistered<TFrom>())
      {
        ObjectBuilder.RegisterType<TFrom, TTo>();
      }
    }
  }
}
