/*
 * Writes only the messages of an exception chain, for end users. The base formatter's detail hooks
 * are all overridden to write nothing, so WriteDescription is the only output. It skips wrapper
 * exceptions through FindSensibleException, then writes the message of the exception found and of
 * each inner one, joined by SeparatorException. ToString formats once and returns the writer's
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommonServiceLocator;

namespace RentaRel.Framework.Exceptions.Formatter
{
  public class UserFriendlyExceptionFormatter 
    : ExceptionFormatter, IDisposable
  {
    /// <summary>
    /// Goes between consecutive messages. Set it before the first ToString, since formatting runs
    /// only once.
    /// </summary>
    public string SeparatorException { get; set; } = System.Environment.NewLine;

    /// <summary>
    /// Without a writer, a new StringWriter collects the text.
    /// </summary>
    public UserFriendlyExceptionFormatter(Exception a_eException)
      : this(new StringWriter(), a_eException)
    {
    }

    public UserFriendlyExceptionFormatter(TextWriter a_twWriter, Exception a_eException)
      : base(a_eException)
    {
      if (a_twWriter is null)
      {
        throw new ArgumentNullException("a_twWriter");
      }
      m_writer = a_twWriter;
    }

    /// <summary>
    /// The text-writer used for writing formatted text.
    /// </summary>
    private readonly TextWriter m_writer;

    /// <summary>
    /// Exposes the writer used when formatting the exception data.
    /// </summary>
    public TextWriter Writer
    {
      get { return m_writer; }
    }

    protected override void WriteDescription()
    {
      Exception excSensible = FindSensibleException(Exception);
      if (excSensible is null)
      {
        return;
      }
      CollectMessage(excSensible);
    }

    /// <summary>
    /// Recurses down InnerException. "Outer failed" with inner "Disk full" gives "Outer failed",
    /// then the separator, then "Disk full".
    /// </summary>
    protected virtual void CollectMessage(Exception a_excSensible)
    {
      m_writer.Write(a_excSensible.Message);

      if (a_excSensible.InnerException is null)
      {
        return;
      }

      m_writer.Write(SeparatorException);

      CollectMessage(a_excSensible.InnerException);

    }

    /// <summary>
    /// Wrappers are skipped only when they have an inner exception; a wrapper with none is returned
    /// itself. For example, a TargetInvocationException around an ActivationException around
    /// InvalidOperationException("x") yields the InvalidOperationException, so only "x" is written.
    /// Null yields null, which WriteDescription treats as nothing to write.
    /// </summary>
    protected virtual  Exception FindSensibleException(Exception a_ex)
    {

      if (a_ex != null && a_ex.InnerException != null)
      {
        if (a_ex is TargetInvocationException || a_ex is Unity.ResolutionFailedException || a_ex is ActivationException)
        {
          // go straight to the inner exception.
          a_ex = FindSensibleException(a_ex.InnerException);
        }
        else if (a_ex is AggregateException l_ae)
        {
          // Flatten merges nested AggregateExceptions, and InnerException is the first of their
          // inner exceptions. Any others are not shown.
          a_ex = FindSensibleException(l_ae.Flatten().InnerException);
        }
      }

      return a_ex;

    }

    protected  override void WriteDateTime(DateTime a_dtUtcNow)
    {
    }

    protected  override void WriteException(Exception exceptionToFormat, Exception outerException)
    {
    }

    protected  override void WriteExceptionType(Type a_tExceptionType)
    {
    }

    protected  override void WriteMessage(string a_strMessage)
    {
    }

    protected  override void WriteSource(string a_strSource)
    {
    }

    protected  override void WriteHelpLink(string a_strHelpLink)
    {
    }

    protected override void WritePropertyInfo(PropertyInfo a_propertyInfo, object a_value)
    {
    }

    protected  override void WriteFieldInfo(FieldInfo a_fieldInfo, object a_value)
    {
    }

    protected  override void WriteStackTrace(string a_strStackTrace)
    {
    }


    protected  override void WriteAdditionalInfo(System.Collections.Specialized.NameValueCollection a_nvcolAdditionalInformation)
    {
    }

    protected  override void WriteAssemblies(Func<IEnumerable<Assembly>> a_assemblies)
    {
    }

    public override String ToString()
    {
      if (!Formatted)
      {
        Format();
      }
      return m_writer.ToString();
    }

    protected virtual void Dispose(bool a_disposing)
    {
      if (!a_disposing)
      {
        return;
      }

      m_writer?.Dispose();

    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
