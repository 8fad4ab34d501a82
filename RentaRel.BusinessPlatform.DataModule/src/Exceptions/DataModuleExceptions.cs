using System;

namespace RentaRel.BusinessPlatform.DataModule.Exceptions
{
  /// <summary>
  /// A data element asked for is not stored.
  /// </summary>
  public class DataElementNotLoadedException : Exception
  {
    public DataElementNotLoadedException(string a_message) : base(a_message)
    {
    }

    public DataElementNotLoadedException(string a_message, Exception a_inner) : base(a_message, a_inner)
    {
    }
  }

  /// <summary>
  /// A path runs through a field that holds nothing.
  /// </summary>
  public class EmptyPropertyInPathException : Exception
  {
    public EmptyPropertyInPathException(string a_path) : base("Empty property in path: " + a_path)
    {
    }
  }
}
