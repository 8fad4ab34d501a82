using System;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
  /// <summary>
  /// odebranie zdarzenia Search \ ResetList
  /// </summary>
  public class ActionEventArgs : EventArgs
  {
    /// <summary>
    /// Czy kontynuować wyszukiwanie lub reset listy
    /// </summary>
    public bool Search { get; set; }

    /// <summary>
    /// Konstruktor
    /// </summary>
    public ActionEventArgs()
    {
      // Defaults to true, so a handler that leaves it unchanged lets the search continue.
      Search = true;
    }
  }
}
