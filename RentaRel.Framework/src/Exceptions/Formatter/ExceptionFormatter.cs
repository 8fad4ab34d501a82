using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;

namespace RentaRel.Framework.Exceptions.Formatter
{
  /// <summary>
  /// The base of the exception formatters: walks an exception and its inner exceptions and hands each piece
  /// to a <c>Write...</c> method that the derived formatter implements.
  /// </summary>
  /// <remarks>
  /// The order is: description, date and time, the exception (type, message, source, help link, the other
  /// public properties and fields, stack trace, and for the outermost exception the additional information),
  /// its inner exceptions, and last the assemblies loaded in the application domain.
  /// </remarks>
  public abstract class ExceptionFormatter
  {
    /// <summary>
    /// Members of <see cref="System.Exception"/> that have their own <c>Write...</c> method or are walked
    /// separately, so they are not written again as properties.
    /// </summary>
    private static readonly HashSet<string> Sm_ignoredProperties = new HashSet<string>
    {
      "Message", "Source", "HelpLink", "StackTrace", "InnerException", "TargetSite", "Data", "HResult"
    };

    private NameValueCollection m_additionalInfo;

    protected ExceptionFormatter(Exception a_exception)
    {
      Exception = a_exception ?? throw new ArgumentNullException(nameof(a_exception));
    }

    /// <summary>
    /// Gets the exception to format.
    /// </summary>
    public Exception Exception { get; }

    /// <summary>
    /// Gets whether <see cref="Format"/> has run.
    /// </summary>
    protected bool Formatted { get; private set; }

    /// <summary>
    /// Gets information about the machine, process and thread the exception was formatted in.
    /// </summary>
    public NameValueCollection AdditionalInfo
    {
      get
      {
        if (m_additionalInfo is null)
        {
          m_additionalInfo = new NameValueCollection
          {
            { "MachineName", TryGetValue(() => System.Environment.MachineName) },
            { "TimeStamp", DateTime.UtcNow.ToString("o") },
            { "FullName", TryGetValue(() => Assembly.GetExecutingAssembly().FullName) },
            { "AppDomainName", TryGetValue(() => AppDomain.CurrentDomain.FriendlyName) },
            { "ThreadIdentity", TryGetValue(() => Thread.CurrentPrincipal?.Identity?.Name) },
            { "WindowsIdentity", TryGetValue(() => System.Security.Principal.WindowsIdentity.GetCurrent().Name) }
          };
        }
        return m_additionalInfo;
      }
    }

    /// <summary>
    /// Formats the exception.
    /// </summary>
    public virtual void Format()
    {
      WriteDescription();
      WriteDateTime(DateTime.UtcNow);
      WriteException(Exception, null);
      WriteAssemblies(() => AppDomain.CurrentDomain.GetAssemblies());
      Formatted = true;
    }

    /// <summary>
    /// Writes one exception, then its inner exception with this one as the outer exception.
    /// </summary>
    protected virtual void WriteException(Exception a_exceptionToFormat, Exception a_outerException)
    {
      WriteExceptionType(a_exceptionToFormat.GetType());
      WriteMessage(a_exceptionToFormat.Message);
      WriteSource(a_exceptionToFormat.Source);
      WriteHelpLink(a_exceptionToFormat.HelpLink);
      WriteReflectionInfo(a_exceptionToFormat);
      WriteStackTrace(a_exceptionToFormat.StackTrace);

      if (a_outerException is null)
      {
        WriteAdditionalInfo(AdditionalInfo);
      }

      if (a_exceptionToFormat.InnerException != null)
      {
        WriteException(a_exceptionToFormat.InnerException, a_exceptionToFormat);
      }
    }

    /// <summary>
    /// Writes the public instance properties and fields the exception type adds; a value that cannot be read
    /// is written as the message of the error that reading it raised.
    /// </summary>
    protected virtual void WriteReflectionInfo(Exception a_exceptionToFormat)
    {
      var type = a_exceptionToFormat.GetType();
      foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
      {
        if (Sm_ignoredProperties.Contains(property.Name) || !property.CanRead || property.GetIndexParameters().Length > 0)
        {
          continue;
        }
        object value;
        try
        {
          value = property.GetValue(a_exceptionToFormat, null);
        }
        catch (TargetInvocationException e)
        {
          value = e.InnerException?.Message;
        }
        WritePropertyInfo(property, value);
      }

      foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
      {
        WriteFieldInfo(field, field.GetValue(a_exceptionToFormat));
      }
    }

    /// <summary>
    /// Returns the value, or <see langword="null"/> when getting it throws.
    /// </summary>
    protected static T TryGetValue<T>(Func<T> a_getter)
    {
      try
      {
        return a_getter();
      }
      catch
      {
        return default(T);
      }
    }

    protected abstract void WriteDescription();

    protected abstract void WriteDateTime(DateTime a_utcNow);

    protected abstract void WriteExceptionType(Type a_exceptionType);

    protected abstract void WriteMessage(string a_message);

    protected abstract void WriteSource(string a_source);

    protected abstract void WriteHelpLink(string a_helpLink);

    protected abstract void WritePropertyInfo(PropertyInfo a_propertyInfo, object a_value);

    protected abstract void WriteFieldInfo(FieldInfo a_fieldInfo, object a_value);

    protected abstract void WriteStackTrace(string a_stackTrace);

    protected abstract void WriteAdditionalInfo(NameValueCollection a_additionalInformation);

    protected abstract void WriteAssemblies(Func<IEnumerable<Assembly>> a_assemblies);
  }
}
