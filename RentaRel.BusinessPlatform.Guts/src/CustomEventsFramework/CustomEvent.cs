namespace RentaRel.BusinessPlatform.Guts.CustomEventsFramework
{
  /// <summary>
  /// A script a form definition attaches to a client event of a control.
  /// </summary>
  public class CustomEvent
  {
    public string Name { get; set; }

    public JavaScriptControlEvent JavaScriptControlEvent { get; set; }

    public string JavaScript { get; set; }
  }

  /// <summary>
  /// A client event of a control, by the name of its DOM attribute (such as <c>onclick</c>).
  /// </summary>
  public class JavaScriptControlEvent
  {
    public string ActionName { get; set; }
  }
}
