/*
 * Factory methods and exception types for failures raised while generated proxies run. Each
 * factory gets the calling member's name through CallerMemberName, so a call inside a property
 * getter reports that property without passing its name. Factories that take an SdoExecutionScope
 * also put the scope's current name into the message.
 */
using System;
using System.Runtime.CompilerServices;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
  public static class SdoExceptions
  {
    /// <summary>
    /// Returns the exception instead of throwing it, so callers write 'throw
    /// SdoExceptions.AccessDenied(scope)'. If no scope is open, scope.Current throws
    /// InvalidOperationException before this exception is built.
    /// </summary>
    public static Exception AccessDenied(SdoExecutionScope scope, [CallerMemberName] string propertyName=null)
    {
      return new SdoProxyAccessDeniedException(propertyName, scope.Current);
    }
    public static Exception NotAvailable(SdoExecutionScope scope, [CallerMemberName] string propertyName=null)
    {
      return new SdoProxyNotAvailableException(propertyName, scope.Current);
    }

    /// <summary>
    /// Takes no scope, so it works even when no scope is open.
    /// </summary>
    public static Exception OutputMissing([CallerMemberName] string propertyName = null)
    {
      return new SdoProxyOutputMissingException(propertyName);
    }

    public static Exception InvalidDependency(SdoExecutionScope scope, [CallerMemberName] string propertyName = null)
    {
      return new SdoProxyInvalidDependencyException(propertyName, scope.Current);
    }

    public static Exception NullResult([CallerMemberName] string propertyName = null)
    {
      return new SdoNullResultException(propertyName);
    }
  }

  /// <summary>
  /// No factory here creates this type; it is constructed directly with the record name.
  /// </summary>
  public class SdoMandatoryRecordNullException : Exception
  {
    public SdoMandatoryRecordNullException(string name) : base($"Required record {name} does not have a value.")
    {
    }
  }

  public class SdoNullResultException : Exception
  {
    public SdoNullResultException(string propertyName) : base(
      $"Null value was returned by '{propertyName}' aggregate but the aggregate is marked as required.")
    {
    }
  }

  public class SdoProxyAccessDeniedException : Exception
  {
    public SdoProxyAccessDeniedException(string propertyName, string current) : base(
      $"Aggregate '{propertyName}' can not be accessed from '{current}' aggregate")
    {
    }
  }

  public class SdoProxyNotAvailableException : Exception
  {
    public SdoProxyNotAvailableException(string propertyName, string current) : base(
      $"Aggregate '{propertyName}' is not present in the output schema of '{current}' aggregate")
    {
    }
  }

  public class SdoProxyInvalidDependencyException : Exception
  {
    /// <summary>
    /// The message embeds AttributeNames.DependsOn, so it names whatever that constant holds.
    /// </summary>
    public SdoProxyInvalidDependencyException(string propertyName, string current) : base(
      $"'{propertyName}' aggregate was invoked as a dependency of '{current}' aggregate. SDO engine did not recognize this aggregate as a depndency. This might be a bug in SDO or you are missing {AttributeNames.DependsOn} attribute.")
    {
    }

  }

  

  public class SdoProxyOutputMissingException : Exception
  {
    public SdoProxyOutputMissingException(string propertyName) : base(
      $"Output schema does not have a field expected to store '{propertyName}' aggregate result value. Most likely the aggregate should not have been called by SDO engine.")
    {
    }

  }
}
