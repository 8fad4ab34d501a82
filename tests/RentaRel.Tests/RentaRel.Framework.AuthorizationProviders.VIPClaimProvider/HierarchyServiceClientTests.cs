/*
 * Hosts HierarchyServiceStandIn in a WCF ServiceHost over BasicHttpBinding on a free loopback port
 * and calls it through a ChannelFactory for the generated contract. The tests check that a unit's
 * nested address and type survive serialization and that a typed fault arrives with its message
 * intact. The constructor and Dispose give every test its own host and factory.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference;
using Xunit;

namespace RentaRel.Tests.VIPClaimProvider
{
  /// <summary>
  /// Answers for the identity provider's hierarchy service: one known unit, a fault for any other.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  public class HierarchyServiceStandIn : IHierarchyServicesContract
  {
    /// <summary>
    /// Only Id 12 exists. Any other id throws a typed fault whose message ends with that id in
    /// quotes, e.g. '99'.
    /// </summary>
    public GetUnitResponse GetUnit(GetUnitRequest a_request)
    {
      if(a_request.Id != 12)
      {
        throw new FaultException<HierarchyServicesFault>(new HierarchyServicesFault { Message = "Brak jednostki o zadanym Id o wartości: '" + a_request.Id + "'" });
      }
      // Nested address and type objects are filled in, so their serialization is tested as well.
      return new GetUnitResponse
      {
        Unit = new UnitDT
        {
          Id = 12, Name = "Centrala", PrimaryId = "C1", UniqueId = new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301"),
          Address = new AddressDT { City = "Gdańsk" }, UnitType = new UnitTypeDT { Symbol = "HQ" }
        }
      };
    }

    /// <summary>
    /// The other operations are not called by these tests and throw NotSupportedException.
    /// </summary>
    public GetWorkplaceForAccountResponse GetWorkplaceForAccount(GetWorkplaceForAccountRequest a_request) => throw new NotSupportedException();
    public GetHierarchyResponse GetHierarchy(GetHierarchyRequest a_request) => throw new NotSupportedException();
    public GetSubunitsForUnitResponse GetSubunitsForUnit(GetSubunitsForUnitRequest a_request) => throw new NotSupportedException();
    public GetHierarchiesForUnitResponse GetUnitHierarchiesForUnit(GetHierarchiesForUnitRequest a_request) => throw new NotSupportedException();
    public GetHierarchiesForPersonResponse GetPersonHierarchiesForPerson(GetHierarchiesForPersonRequest a_request) => throw new NotSupportedException();
  }

  public class HierarchyServiceClientTests : IDisposable
  {
    private readonly System.ServiceModel.ServiceHost m_host;
    private readonly ChannelFactory<IHierarchyServicesContract> m_factory;

    public HierarchyServiceClientTests()
    {
      // Port 0 lets the system pick a free port. The listener is stopped so that the ServiceHost
      // can bind the same port.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      var address = new Uri("http://127.0.0.1:" + port + "/HierarchyServices.svc");
      // An instance is passed rather than a type, which the Single instance mode on the class
      // allows.
      m_host = new System.ServiceModel.ServiceHost(new HierarchyServiceStandIn(), address);
      m_host.AddServiceEndpoint(typeof(IHierarchyServicesContract), new BasicHttpBinding(), string.Empty);
      m_host.Open();
      // The client skips the default web proxy, so loopback calls go straight to the host.
      m_factory = new ChannelFactory<IHierarchyServicesContract>(new BasicHttpBinding { UseDefaultWebProxy = false }, new EndpointAddress(address));
    }

    public void Dispose()
    {
      // The factory is closed before the host it talks to.
      m_factory.Close();
      m_host.Close();
    }

    [Fact]
    public void GetUnit_BringsTheUnitWithItsAddressAndType()
    {
      UnitDT unit = m_factory.CreateChannel().GetUnit(new GetUnitRequest { Id = 12 }).Unit;

      Assert.Equal("Centrala", unit.Name);
      Assert.Equal(new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301"), unit.UniqueId);
      Assert.Equal("Gdańsk", unit.Address.City);
      Assert.Equal("HQ", unit.UnitType.Symbol);
    }

    [Fact]
    public void GetUnit_OfAnUnknownUnit_BringsTheServiceFault()
    {
      // Id 99 is unknown, so the call must surface the service's typed fault rather than a plain
      // CommunicationException.
      var fault = Assert.Throws<FaultException<HierarchyServicesFault>>(() => m_factory.CreateChannel().GetUnit(new GetUnitRequest { Id = 99 }));

      Assert.Equal("Brak jednostki o zadanym Id o wartości: '99'", fault.Detail.Message);
    }
  }
}
