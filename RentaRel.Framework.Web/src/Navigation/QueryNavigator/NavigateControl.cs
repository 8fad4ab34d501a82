namespace RentaRel.Framework.Web.Navigation.QueryNavigator
{
  /// <summary>
  /// One step of a <see cref="ControlNavigator"/>: the control to build (by assembly and type name, or a user
  /// control loaded from Path), the key it is reached by and its title.
  /// </summary>
  public class NavigateControl
  {
    public string Assembly { get; set; }

    public string TypeName { get; set; }

    public string Key { get; set; }

    public string Title { get; set; }

    /// <summary>
    /// Virtual path of a user control (.ascx) to load instead of a type.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// Key of the step that follows this one; when empty the next step in the list follows.
    /// </summary>
    public string NextKey { get; set; }
  }
}
