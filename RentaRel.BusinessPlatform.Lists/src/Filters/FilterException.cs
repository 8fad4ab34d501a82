using System;

namespace RentaRel.BusinessPlatform.Lists.Filters {
  /// <summary>
  /// A filter controller set up wrongly.
  /// </summary>
  public class FilterException : Exception {
    public FilterException(string a_message, params object[] a_args)
      : base(a_args.Length == 0 ? a_message : string.Format(a_message, a_args)) {
    }
  }
}
