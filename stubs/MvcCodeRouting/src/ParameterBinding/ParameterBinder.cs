// Stands in for MvcCodeRouting's ParameterBinder: what binds a route segment to an action parameter; the
// business platform web site only names its type (the empty bindings of a route built by hand).
namespace MvcCodeRouting.ParameterBinding {
  public abstract class ParameterBinder {
  }
}
