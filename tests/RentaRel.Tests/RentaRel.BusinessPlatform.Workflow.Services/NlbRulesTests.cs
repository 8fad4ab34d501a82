/*
 * Checks, without sockets, the address strings ExternalAddress builds, the order in which
 * PriorityCollection and PriorityQueue hand back waiting items, and that an Envelope survives the
 * trip through ZmqExtensions into a message and back. The priority tests enqueue in mixed order
 * and compare against the high, normal, low sequence. They then remove or dequeue items until
 * whole sections empty and refill, which is where an ordering slip would show. The envelope test
 * checks that address frames keep their order and that every TaskMessage field returns.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// The rules of the load-balancing layer that need no network: addresses, the priority order of waiting tasks and
  /// the frames a task travels in.
  /// </summary>
  public class NlbRulesTests
  {
    [Theory]
    [InlineData(5555, "tcp://*:5555")]
    [InlineData(1, "tcp://*:1")]
    public void BindAddressListensOnAllInterfaces(int a_port, string a_expected)
    {
      Assert.Equal(a_expected, ExternalAddress.GetTcpBindAddress(a_port));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(-1)]
    public void BindAddressRefusesPortsBelowOne(int a_port)
    {
      // The exception carries the refused port, so the test compares it with the input instead of
      // only checking the exception type.
      Assert.Equal(a_port, Assert.Throws<InvalidNLBPortException>(() => ExternalAddress.GetTcpBindAddress(a_port)).Port);
    }

    [Theory]
    [InlineData("127.0.0.1", 5555, "tcp://127.0.0.1:5555")]
    [InlineData("host", 0, "tcp://host:0")]
    public void ConnectAddressJoinsHostAndPort(string a_address, int a_port, string a_expected)
    {
      // Port 0 passes here, unlike for binding: connecting refuses only negative ports, as the
      // next test shows.
      Assert.Equal(a_expected, ExternalAddress.GetTcpConnectAddress(a_address, a_port));
    }

    [Fact]
    public void ConnectAddressRefusesMissingHostAndNegativePort()
    {
      // Empty and null hosts both raise InvalidNLBAddressException. A negative port raises
      // InvalidNLBPortException holding that port.
      Assert.Throws<InvalidNLBAddressException>(() => ExternalAddress.GetTcpConnectAddress("", 5555));
      Assert.Throws<InvalidNLBAddressException>(() => ExternalAddress.GetTcpConnectAddress(null, 5555));
      Assert.Equal(-2, Assert.Throws<InvalidNLBPortException>(() => ExternalAddress.GetTcpConnectAddress("host", -2)).Port);
    }

    [Fact]
    public void WaitingTasksGoHighThenNormalThenLowEachInArrivalOrder()
    {
      var collection = new PriorityCollection<string>();
      collection.EnqueueLow("l1");
      collection.EnqueueNormal("n1");
      collection.EnqueueHigh("h1");
      collection.EnqueueNormal("n2");
      collection.EnqueueHigh("h2");
      collection.EnqueueLow("l2");

      // Within each priority the arrival order holds: h1 comes before h2 even though n1 arrived
      // between them.
      Assert.Equal(new[] { "h1", "h2", "n1", "n2", "l1", "l2" }, collection.ToArray());
      // Six were enqueued and six are counted, so nothing is lost or doubled across sections.
      Assert.Equal(6, collection.Count());
    }

    [Fact]
    public void RemovingTheLastOfASectionKeepsTheOrderOfLaterArrivals()
    {
      var collection = new PriorityCollection<string>();
      collection.EnqueueHigh("h1");
      collection.EnqueueHigh("h2");
      collection.EnqueueNormal("n1");
      collection.EnqueueLow("l1");

      // After these removals only h1 is left. The later arrivals then refill the emptied normal
      // and low sections, and h3 lines up behind h1.
      collection.Remove("h2");
      collection.Remove("n1");
      collection.Remove("l1");
      collection.EnqueueLow("l2");
      collection.EnqueueNormal("n2");
      collection.EnqueueHigh("h3");

      Assert.Equal(new[] { "h1", "h3", "n2", "l2" }, collection.ToArray());

      // With a whole section gone, the next of its priority opens it again in its place.
      collection.Remove("h1");
      collection.Remove("h3");
      collection.EnqueueNormal("n3");
      collection.EnqueueHigh("h4");
      // n3 queues behind n2, which was already waiting, while h4 reopens the high section in front
      // of both.
      Assert.Equal(new[] { "h4", "n2", "n3", "l2" }, collection.ToArray());
    }

    [Fact]
    public void QueueGivesTasksInPriorityOrderAndStaysOrderedAfterDequeues()
    {
      var queue = new PriorityQueue<string>();
      queue.EnqueueHigh("h1");
      queue.EnqueueNormal("n1");
      queue.EnqueueLow("l1");

      // TryDequeue returns true and the front item, h1.
      Assert.True(queue.TryDequeue(out var first));
      Assert.Equal("h1", first);

      // The high section is empty now: a new high task still goes before the waiting normal one.
      queue.EnqueueHigh("h2");
      queue.EnqueueNormal("n2");

      var order = new System.Collections.Generic.List<string>();
      while (queue.TryDequeue(out var item))
        order.Add(item);

      Assert.Equal(new[] { "h2", "n1", "n2", "l1" }, order);
      // On an empty queue TryDequeue returns false and leaves the out value at its default, null
      // for a string.
      Assert.False(queue.TryDequeue(out var none));
      Assert.Null(none);
    }

    [Fact]
    public void TaskTravelsWithItsAddressesAndComesBackWhole()
    {
      // Every field set here is checked after the round trip, the Guid and the bool included.
      var task = new TaskMessage { Object = "payload", UserId = "u1", WorkflowInstanceId = Guid.NewGuid(), Async = true };
      var envelope = new Envelope(task);
      envelope.AddAddress("client".GetFrame());
      envelope.AddAddress("worker".GetFrame());

      // The envelope is turned into a message and read back, so addresses and payload must both
      // survive the conversion.
      var back = ZmqExtensions.ToEnvelope(ZmqExtensions.ToZmqMessage(envelope));

      // The addresses return in the order they were added: client first, then worker.
      Assert.Equal(new[] { "client", "worker" }, back.Addresses.Select(a => a.GetString()).ToArray());
      var message = Assert.IsType<TaskMessage>(back.Message);
      Assert.Equal(task.WorkflowInstanceId, message.WorkflowInstanceId);
      Assert.Equal("payload", message.Object);
      Assert.Equal("u1", message.UserId);
      Assert.True(message.Async);
    }
  }
}
