using System;
using RentaRel.Framework.Exceptions.Formatter;

namespace RentaRel.BusinessPlatform.Web.Exceptions
{
  /// <summary>
  /// System to komunikacji pomiedzy Asynchronicznymi wywolaniami a bledami jakie z nich wyplywaja
  /// </summary>
  internal sealed class WebException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="WebException"/> class.
    /// </summary>
    /// <param name="a_message">The message.</param>
    /// <param name="a_innerException">The inner exception.</param>
    public WebException(string a_message, Exception a_innerException) : base(a_message, a_innerException)
    {
    }

    /// <summary>
    /// getting formatted text version of exception
    /// </summary>
    public override string ToString()
    {
      // The formatter is disposable, so the text is produced inside the using block before it is
      // released.
      using (var textFormatter = new TextExceptionFormatter(this))
      {
        return textFormatter.ToString();
      }
    }
  }
}
