namespace RentaRel.Framework.Web.Navigation.QueryNavigator
{
  /// <summary>
  /// One step of a <see cref="ControlNavigator"/>: the control type to build (assembly and type name),
  /// the key it is reached by and its title.
  /// </summary>
  public class NavigateControl
  {
    public string Assembly { get; set; }

    public string TypeName { get; set; }

    public string Key { get; set; }

    public string Title { get; set; }

    /// <summary>
    /// Key of the step that follows this one; when empty the next step in the list follows.
    /// </summary>
    public string NextKey { get; set; }
  }
}
