/*
 * Pulls task messages from a component broker on a device thread. Run first blocks until the
 * workflow runtime reports Running, then loops: it sends a request carrying the number of free
 * task slots and waits for a reply. When tasks arrive, it records them in the task collection and
 * hands each one to the message handler on the thread pool. The broker socket is created in the
 * constructor, used only from Run, and disposed with the device.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZeroMQ;
using RentaRel.BusinessPlatform.Core.Infrastructure;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.Framework;
using RentaRel.Framework.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices
{
    internal sealed class WorkerDevice : ThreadDevice
    {
        private readonly IComponentConfiguration m_configuration;

        private readonly ITaskCollectionService m_taskCollectionService;

        private readonly ITaskMessageHandlerService m_taskMessageHandlerService;

        private readonly ZmqSocket m_broker;

        public WorkerDevice(
            ComponentBroker a_broker,
            IComponentConfiguration a_configuration,
            ITaskCollectionService a_taskCollectionService,
            ITaskMessageHandlerService a_taskMessageHandlerService)
        {
            m_configuration = a_configuration;
            m_taskCollectionService = a_taskCollectionService;
            m_taskMessageHandlerService = a_taskMessageHandlerService;
            m_broker = a_broker.CreateSocketConnection();
        }

        /// <summary>
        /// The socket is read synchronously with a timeout in Run, so nothing is registered with
        /// the base poller.
        /// </summary>
        protected override void AddSocketToPoller(global::ZeroMQ.Poller poller)
        {
            //do nothing
        }

        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_broker.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void Run()
        {
            try
            {
                // The loop continues while IsRunning stays true. An exception from any step ends
                // Run, and the logger is told whether IsRunning was already false at that point.
                IsRunning = true;

                WaitForWorkflow();

                while (IsRunning)
                {
                    SendTaskRequestMessage();
                    HandleTaskResponseMessage();
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogMessageHandlerException(this, e, !IsRunning);
            }
        }

        private static void WaitForWorkflow()
        {
            var workflowRuntime = ObjectBuilder.GetInstance<IWorkflowRuntime>();
            // Polls every 500 ms with no upper bound, so no request is sent until the runtime
            // reaches Running.
            while (workflowRuntime.State != WorkflowRuntimeState.Running)
            {
                Thread.Sleep(500);
            }
        }

        private void SendTaskRequestMessage()
        {
            var request = new TaskRequestMessage { AvailableSlots = m_taskCollectionService.GetAvailableSlots() };

            var envelope = new Envelope { Message = request };
            m_broker.SendEnvelope(envelope);
        }

        private void HandleTaskResponseMessage()
        {
            // RequestTimeout is in seconds: a value of 5 waits up to five seconds. A null envelope
            // sends the loop straight back to another request without a pause.
            var envelope = m_broker.ReceiveEnvelope(TimeSpan.FromSeconds(m_configuration.RequestTimeout));
            if (envelope == null)
            {
                //timeout
                return;
            }

            var response = envelope.Message as TaskResponseMessage;
            // An unexpected message type, or a reply without tasks, sleeps 100 ms before the next
            // request, so an idle worker does not poll the broker in a tight loop.
            if (response == null || !response.HasTask)
            {
                Thread.Sleep(100);
                return;
            }

            HandleTaskMessage(response.TaskMessages);
        }

        private void HandleTaskMessage(TaskMessage[] messages)
        {
            // Tasks are recorded before any handler starts and before the next request reads
            // GetAvailableSlots.
            m_taskCollectionService.EnqueueTasks(messages);

            foreach (var message in messages)
            {
                Task.Run(
                    () =>
                        {
                            // Each handler runs on a thread-pool task inside a ContinueScoped data
                            // context scope. The loop does not wait for the handlers, so several
                            // messages can be processed at the same time.
                            using (SimpleDataContextManager.ContinueScoped())
                            {
                                m_taskMessageHandlerService.HandleMessage(message);
                            }
                        });
            }
        }
    }
}
