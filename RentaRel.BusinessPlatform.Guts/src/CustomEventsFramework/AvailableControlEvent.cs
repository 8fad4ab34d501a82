namespace RentaRel.BusinessPlatform.Guts.CustomEventsFramework
{
  /// <summary>
  /// A client event a control offers to custom events, by its name and its DOM attribute.
  /// </summary>
  public class AvailableControlEvent : JavaScriptControlEvent
  {
    public string Name { get; set; }

    public static AvailableControlEvent ClickEvent() => new AvailableControlEvent { Name = "OnClick", ActionName = "onclick" };

    public static AvailableControlEvent OnChangeEvent() => new AvailableControlEvent { Name = "OnChange", ActionName = "onchange" };

    public static AvailableControlEvent OnLoadEvent() => new AvailableControlEvent { Name = "OnLoad", ActionName = "onload" };
  }
}
