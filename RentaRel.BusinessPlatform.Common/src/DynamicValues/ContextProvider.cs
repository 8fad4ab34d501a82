using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// Gives the execution context of a control through the registered <see cref="IDynamicContextProvider"/>.
  /// </summary>
  public static class ContextProvider {
    public static DynamicContext GetContext(object a_instance) {
      return ObjectBuilder.GetInstance<IDynamicContextProvider>().GetContext(a_instance);
    }
  }
}
