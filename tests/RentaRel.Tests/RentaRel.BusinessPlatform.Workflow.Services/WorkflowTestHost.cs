using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.BusinessPlatform.Workflow.Services.Runtime;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data;
using RentaRel.VersionServer;
using ZeroMQ;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// A workflow runtime wired as the workflow host (RentaRel.BusinessPlatform.Workflow.Host's WorkflowComponent) wires it, on the business database in
  /// PostgreSQL, with an approval definition in the version server. What the worker reports to its component broker
  /// is kept in <see cref="Reports"/>.
  /// </summary>
  internal sealed class WorkflowTestHost : IDisposable
  {
    private readonly Thread m_brokerThread;
    private readonly ManualResetEventSlim m_brokerBound = new ManualResetEventSlim();
    private volatile bool m_disposed;

    /// <summary>
    /// Waits for a decision; "approve" ends it as approved, "reject" (or its timer running out) goes back to review.
    /// </summary>
    public const string Definition =
      "<WorkflowDefinition Name='Approval' StartState='Waiting'>" +
      "<Variables><Variable Access='In' Name='Amount' Type='System.Int32' /></Variables>" +
      "<States><State Name='Waiting'><Action Code='approve' Target='Approved' /><Action Code='reject' Target='Review' /><Action Code='Timeout' Target='Review' /></State>" +
      "<State Name='Review'><Action Code='approve' Target='Approved' /></State><State Name='Approved' /></States>" +
      "</WorkflowDefinition>";

    public WorkflowTestHost()
    {
      WorkflowDatabase.EnsureSchema();
      VersionId = Guid.NewGuid();

      var versionServer = new InMemoryVersionServer();
      versionServer.Save(new VersionInfo { Id = new VersionId(VersionId), Name = "Approval", Type = "wsm", Path = "/Tests" }, Definition);
      ObjectBuilder.RegisterInstance<IVersionServerService>(versionServer);
      ObjectBuilder.RegisterInstance<IVersionServerBrowser>(versionServer);
      ObjectBuilder.RegisterInstance<IVersionServerContent>(versionServer);
      ObjectBuilder.RegisterInstance<IUserManager>(new ThreadUserManager());
      ObjectBuilder.RegisterInstance<IWorkflowRuntimeConfiguration>(new TestRuntimeConfiguration());
      ObjectBuilder.RegisterType<IWorkflowServicesRuntimeConfiguration, WorkflowServicesRuntimeConfiguration>(Scope.Singleton);
      ObjectBuilder.RegisterFactory<IWorkflowServicesConfiguration>(c => ObjectBuilder.GetInstance<IWorkflowServicesRuntimeConfiguration>());

      // The host's own component (RentaRel.BusinessPlatform.Workflow.Host's WorkflowComponent, over RentaRel.BusinessPlatform.Workflow.Services' WorkflowRuntimeComponent).
      var component = (IApplicationComponent)Activator.CreateInstance(
        Type.GetType("RentaRel.BusinessPlatform.Workflow.Host.WorkflowComponent, RentaRel.BusinessPlatform.Workflow.Host", true), true);
      component.Initialize();

      // The data contexts the platform's data component gives (the default one is the business database).
      ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(DataContext.DefaultName);
      foreach (var name in new[] { DataContext.DefaultName, "WORKFLOW_TRACKING", "WORKFLOW_TASKS" })
        ObjectBuilder.RegisterType<IDataContextFactory, NpgsqlDataContextFactory>(name);
      ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("WORKFLOW_TASKS");

      // The activation request table's statements are SQL Server's: requests are kept by the plain persister.
      ObjectBuilder.RegisterType<IWorkflowActivationRequestPersister, WorkflowActivationRequestPersister>();
      ObjectBuilder.RegisterType<IWorkflowActivationRequestPersister, WorkflowActivationRequestPersister>("wsm");

      // The task services NLBWorkflowComponent registers, which the create service is built with.
      var context = ZmqContext.Create();
      ObjectBuilder.RegisterInstance(context);
      m_brokerThread = new Thread(() => RunBroker(context)) { IsBackground = true, Name = "Test component broker" };
      m_brokerThread.Start();
      m_brokerBound.Wait(TimeSpan.FromSeconds(10));
      ObjectBuilder.RegisterInstance<RentaRel.BusinessPlatform.Core.Infrastructure.Configuration.IComponentConfiguration>(
        new TestComponentConfiguration("tcp://127.0.0.1:5799", 1));
      ObjectBuilder.RegisterType<RentaRel.BusinessPlatform.Core.Infrastructure.Communication.IMessageSender, RentaRel.BusinessPlatform.Core.Infrastructure.Communication.MessageSender>();
      ObjectBuilder.RegisterType<ITaskMessageService, TaskMessageService>();
      ObjectBuilder.RegisterType<ITaskMessageSender, TaskMessageSender>();
      ObjectBuilder.RegisterType<ITaskLockService, TaskLockService>();
      ObjectBuilder.RegisterType<ITaskMessageReportService, TaskMessageReportService>();
      ObjectBuilder.RegisterType<ITaskCollectionService, TaskCollectionService>(Scope.Singleton);
      ObjectBuilder.RegisterType<ITaskPersister, TaskPersister>();
      ObjectBuilder.RegisterType<ITaskManager, DefaultTaskManager>();
      ObjectBuilder.RegisterType<ITaskCloseService, TaskCloseService>();
      ObjectBuilder.RegisterType<RentaRel.BusinessPlatform.Workflow.Activities.Services.IActivityTimeoutService,
        RentaRel.BusinessPlatform.Workflow.Services.Activities.ActivityTimeoutService>();

      Runtime = new WorkflowRuntime(ObjectBuilder.GetInstance<IWorkflowScheduler>(), new DiagnosticService());
      Runtime.UnhandledException += (s, e) => Errors.Add(e.Exception);
      Runtime.StartRuntime();
      ObjectBuilder.RegisterInstance<IWorkflowRuntime>(Runtime);
    }

    public Guid VersionId { get; }

    public WorkflowRuntime Runtime { get; }

    public List<Exception> Errors { get; } = new List<Exception>();

    /// <summary>
    /// The messages the worker's services sent to the component broker (task reports), in order.
    /// </summary>
    public List<Message> Reports { get; } = new List<Message>();

    /// <summary>
    /// The reports of one type, waiting a little for them to arrive.
    /// </summary>
    public T[] ReportsOf<T>(Func<T, bool> a_filter) where T : Message
    {
      for (var i = 0; ; i++)
      {
        T[] found;
        lock (Reports)
          found = Reports.OfType<T>().Where(a_filter).ToArray();
        if (found.Length > 0 || i == 50)
          return found;
        Thread.Sleep(100);
      }
    }

    /// <summary>
    /// Frees the broker's endpoint for the next host. The runtime is left running idle (stopping it waits half a
    /// minute whenever an instance is still loaded).
    /// </summary>
    public void Dispose()
    {
      m_disposed = true;
      m_brokerThread.Join(TimeSpan.FromSeconds(5));
    }

    /// <summary>
    /// Stands for the worker's component broker: takes what is sent to it until the host is disposed.
    /// </summary>
    private void RunBroker(ZmqContext a_context)
    {
      using (var socket = a_context.CreateSocket(SocketType.ROUTER))
      {
        socket.Bind(ZmqExtensions.GetInternalAddress(ComponentBroker.Name));
        m_brokerBound.Set();
        while (!m_disposed)
        {
          var envelope = socket.ReceiveEnvelope(TimeSpan.FromMilliseconds(100));
          if (envelope != null)
            lock (Reports)
              Reports.Add(envelope.Message);
        }
      }
    }

    /// <summary>
    /// Removes the rows of the instance and of the snapshots of the version.
    /// </summary>
    public void Clean(Guid a_instanceId)
    {
      WorkflowDatabase.Execute("DELETE FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@p0", a_instanceId);
      WorkflowDatabase.Execute("DELETE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", a_instanceId);
      WorkflowDatabase.Execute("DELETE FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID=@p0", a_instanceId);
      WorkflowDatabase.Execute("DELETE FROM WORKFLOW_DEFINITION_SNAPSHOT WHERE WDS_VERSION_ID=@p0", VersionId);
    }
  }
}
