using System;

namespace RentaRel.archITekt.Core.Api.Algorithms.Selectors
{
  /// <summary>
  /// Takes the version of a definition valid at a date.
  /// </summary>
  public class DateVersionSelector
  {
    public DateVersionSelector(DateTime a_date)
    {
      Date = a_date;
    }

    public DateTime Date { get; }
  }
}
