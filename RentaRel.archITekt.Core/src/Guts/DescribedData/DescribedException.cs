using System;

namespace RentaRel.archITekt.Guts.DescribedData
{
  /// <summary>
  /// An error described by its code and text.
  /// </summary>
  [Serializable]
  public class DescribedError
  {
    public DescribedError(int a_code, string a_message)
    {
      Code = a_code;
      Message = a_message;
    }

    public int Code { get; }

    public string Message { get; }
  }

  /// <summary>
  /// An exception carrying a described error.
  /// </summary>
  [Serializable]
  public class DescribedException : Exception
  {
    public DescribedException(DescribedError a_error) : base(a_error.Message)
    {
      Error = a_error;
    }

    public DescribedError Error { get; }
  }

  /// <summary>
  /// The codes of described errors.
  /// </summary>
  public static class ErrorCodes
  {
    /// <summary>
    /// A record read from a data module structure was not found.
    /// </summary>
    public const int EdmxNoDataFound = 1001;
  }
}
