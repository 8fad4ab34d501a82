/*
 * Feeds exceptions straight into ErrorHandler's two calls, HandleError and then ProvideFault, and
 * reads the SOAP 1.1 fault it builds back through MessageFault to check its reason and its detail.
 * A separate check runs ErrorServiceBehavior.Validate with a fault type that is not an IFault.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ServiceExceptionHandler;
using ServiceExceptionHandler.Common;
using ServiceExceptionHandler.Fault;
using ServiceExceptionHandler.Fault.Impl;
using Xunit;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// The WCF error behaviour of the identity provider's services: undeclared errors reach the client as a fault of
  /// the service's fault type; declared faults pass unchanged; a fault type that is no IFault is refused.
  /// </summary>
  public class ErrorBehaviourTests
  {
    [Fact]
    public void UndeclaredErrorBecomesAFaultOfTheServiceFaultType()
    {
      var handler = new ErrorHandler(typeof(NoFault));
      Message fault = null;
      Exception error;
      // The exception is thrown and caught rather than only constructed, so it carries a real
      // stack trace, and that trace would include this test method's name.
      try { throw new InvalidOperationException("Brak konta"); } catch (Exception e) { error = e; }

      Assert.False(handler.HandleError(error));
      handler.ProvideFault(error, MessageVersion.Soap11, ref fault);

      // Passing int.MaxValue as the buffer limit lets the whole fault message be read.
      var messageFault = MessageFault.CreateFault(fault, int.MaxValue);
      Assert.Equal("Internal exception", messageFault.Reason.GetMatchingTranslation().Text);
      Assert.True(messageFault.HasDetail);
    }

    [Fact]
    public void UndeclaredErrorSendsNoStackTrace()
    {
      Message fault = null;
      Exception error;
      try { throw new InvalidOperationException("Brak konta"); } catch (Exception e) { error = e; }

      new ErrorHandler(typeof(NoFault)).ProvideFault(error, MessageVersion.Soap11, ref fault);

      var detail = MessageFault.CreateFault(fault, int.MaxValue).GetReaderAtDetailContents().ReadOuterXml();
      Assert.Contains("Brak konta", detail);
      // The test method's name could reach the detail only through the stack trace, so its absence
      // shows that just the message is sent.
      Assert.DoesNotContain(nameof(UndeclaredErrorSendsNoStackTrace), detail);
    }

    [Fact]
    public void DeclaredFaultPassesUnchangedAndFaultTypeMustBeAnIFault()
    {
      Message fault = null;
      // A FaultException is already a declared fault, so ProvideFault leaves the ref message null.
      new ErrorHandler(typeof(NoFault)).ProvideFault(new FaultException("zadeklarowany"), MessageVersion.Soap11, ref fault);
      Assert.Null(fault);

      var behavior = new ErrorServiceBehavior { FaultType = typeof(object) };
      Assert.Throws<InvalidOperationException>(() => behavior.Validate(null, null));
    }
  }
}
