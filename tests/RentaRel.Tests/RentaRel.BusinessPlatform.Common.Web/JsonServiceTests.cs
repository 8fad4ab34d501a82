/*
 * Checks the JSON web service handler on a small service: a class marked as a JSON service exposes
 * only its marked methods, under their JSON names, and the handler converts JSON parameters into
 * their .NET types and invokes the method. Call plays the proxy control's part, parsing a request,
 * answering with its id and service, and turning a failure into a JsonWsException tied to the
 * request.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformCommonWeb
{
  [JsonService(Name = "Orders", Namespace = "Shop")]
  public class OrdersJsonService
  {
    public class Line
    {
      public string Product { get; set; }
      public int Quantity { get; set; }
    }

    /// <summary>
    /// Adds each line's quantity to extra; the first test's lines of 2 and 3 with extra 10 give 15.
    /// </summary>
    [JsonMethod]
    public int Total(List<Line> lines, int extra)
    {
      var total = extra;
      foreach (var line in lines)
        total += line.Quantity;
      return total;
    }

    /// <summary>
    /// Exposed as cancel rather than under its method name.
    /// </summary>
    [JsonMethod(Name = "cancel")]
    public void Cancel(string reason) => throw new InvalidOperationException("Cannot cancel: " + reason);

    /// <summary>
    /// Not marked, so the handler does not expose it.
    /// </summary>
    public int Hidden() => 1;
  }

  public class NotAJsonService
  {
  }

  /// <summary>
  /// A page's JSON call as the proxy control serves it: the request names the service and method,
  /// the handler converts the parameters and invokes the marked method.
  /// </summary>
  public class JsonServiceTests
  {
    private static JsonWsResponse Call(string a_json)
    {
      var handler = new JsonWsHandler(typeof(OrdersJsonService).AssemblyQualifiedName);
      var request = JsonWsRequest.FromJson(a_json);
      var response = new JsonWsResponse { RequestId = request.RequestId, Service = request.Service };
      try
      {
        response.Result = handler.InvokeMethod(request.Method, request.Parameters);
      }
      catch (Exception exception)
      {
        // The exception reported is the InnerException of the one InvokeMethod throws; the cancel
        // test finds the method's own message and type there.
        response.Exception = new JsonWsException(exception.InnerException, request);
      }
      return response;
    }

    [Fact]
    public void Call_ConvertsTheParametersAndAnswersTheResult()
    {
      var response = Call("{\"method\":\"Total\",\"requestId\":\"7\",\"service\":\"Shop.Orders\",\"parameters\":[[{\"Product\":\"a\",\"Quantity\":2},{\"Product\":\"b\",\"Quantity\":3}],10]}");

      Assert.Equal(15, response.Result);
      Assert.Contains("\"requestId\":\"7\"", response.JsonString);
      Assert.Contains("\"result\":15", response.JsonString);
    }

    [Fact]
    public void Call_ReportsTheExceptionOfTheMethodWithTheRequest()
    {
      var response = Call("{\"method\":\"cancel\",\"requestId\":\"8\",\"service\":\"Shop.Orders\",\"parameters\":[\"late\"]}");

      Assert.Null(response.Result);
      Assert.Equal("Cannot cancel: late", response.Exception.Message);
      Assert.Equal("System.InvalidOperationException", response.Exception.ExceptionType);
      Assert.Equal("8", response.Exception.Request.RequestId);
    }

    [Fact]
    public void Handler_ExposesOnlyMarkedMethodsUnderTheirJsonNames()
    {
      var handler = new JsonWsHandler(typeof(OrdersJsonService).AssemblyQualifiedName);

      Assert.Equal(new[] { "Total", "cancel" }, handler.Methods.Keys);
      // Parameter names are joined with a comma and a space in declaration order.
      Assert.Equal("lines, extra", handler.Methods["Total"].JavascriptMethodParams());
      Assert.Throws<KeyNotFoundException>(() => handler.InvokeMethod("Hidden", new object[0]));
    }

    [Theory]
    [InlineData("No.Such.Type, NoAssembly", "Typ No.Such.Type, NoAssembly nie został znaleziony.")]
    [InlineData(null, "Klasa RentaRel.Tests.RentaRelBusinessPlatformCommonWeb.NotAJsonService nie jest serwisem JSON")]
    public void Handler_RefusesWhatIsNotAJsonService(string a_classpath, string a_message)
    {
      // A null row stands for NotAJsonService's name, which is not a constant and so cannot be an
      // attribute argument.
      var exception = Assert.Throws<ArgumentException>(() => new JsonWsHandler(a_classpath ?? typeof(NotAJsonService).AssemblyQualifiedName));

      Assert.Equal(a_message, exception.Message);
    }

    [Fact]
    public void Handler_RefusesAServantOfAnotherType()
    {
      // The servant object must be of the service type the class path names.
      Assert.Throws<ArgumentException>(() => new JsonWsHandler(typeof(OrdersJsonService).AssemblyQualifiedName, new NotAJsonService()));
    }
  }
}
