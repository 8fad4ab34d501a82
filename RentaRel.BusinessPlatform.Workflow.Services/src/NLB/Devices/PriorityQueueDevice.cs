/*
 * Queues task messages by priority and hands them out to worker components that ask for work.
 * Every handler is built in the constructor around three shared objects: the task queue, a list of
 * registered worker addresses, and a map from workflow instance id to the address of the worker
 * that loaded it. Register, unregister and disconnect messages keep the worker list current, and
 * workflow loaded and unloaded messages keep the instance map current. A task request from a known
 * worker takes tasks off the queue and sends them back through a broker socket that this device
 * owns. User-action tasks for a loaded workflow are only handed to the worker that loaded it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics.Targets;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.WorkflowStateMachine;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
    internal sealed class PriorityQueueDevice : SubscriberDevice
    {
        #region Properties

        /// <summary>
        /// Socket obtained from the services host broker; task responses go out through it, and it
        /// is disposed with the device.
        /// </summary>
        private ZmqSocket Broker { get; set; }

        /// <summary>
        /// Task message queue which has a level of priority.
        /// </summary>
        public PriorityCollection<TaskMessage> Tasks { get; private set; }

        #endregion

        #region Constructor

        public PriorityQueueDevice(ZmqContext context, ServicesHostBroker broker, IDiagnosticService diagnosticService)
            : base(context, "inproc://QueueDevice")
        {
            // The worker list and workflow map are locals, so they can only be reached through the
            // handlers that capture them below.
            Tasks = new PriorityCollection<TaskMessage>();
            var workers = new Collection<string>();
            var loadedWorkflows = new Dictionary<Guid, string>();

            var priorityQueueDeviceTarget = new PriorityQueueDeviceTarget(this);
            // Exposes this device, and with it the Tasks queue, to the diagnostic service under a
            // fixed name.
            diagnosticService.RegisterTarget("PriorityQueueDevice", priorityQueueDeviceTarget);

            Broker = broker.CreateSocketConnection();

            RegisterHandlerForMessage(typeof(TaskRequestMessage), new TaskRequestMessageHandler(Tasks, workers, Broker, loadedWorkflows));
            RegisterHandlerForMessage(typeof(TaskMessage), new TaskMessageHandler(Tasks));
            RegisterHandlerForMessage(typeof(RegisterComponentMessage), new RegisterComponentMessageHandler(workers));
            RegisterHandlerForMessage(typeof(UnregisterComponentMessage), new UnregisterComponentMessageHandler(workers, loadedWorkflows));
            RegisterHandlerForMessage(typeof(ComponentDisconnectedMessage), new ComponentDisconnectedMessageHandler(workers, loadedWorkflows));
            RegisterHandlerForMessage(typeof(WorkflowLoadedMessage), new WorkflowLoadedMessageHandler(loadedWorkflows));
            RegisterHandlerForMessage(typeof(WorkflowUnloadedMessage), new WorkflowUnloadedMessageHandler(loadedWorkflows));

            // Six of the seven handled message types arrive on the broker frontend;
            // ComponentDisconnectedMessage is registered on the backend instead.
            broker.RegisterSocketForFrontendMessages(this, new List<Type>
            {
                typeof(TaskRequestMessage),
                typeof(TaskMessage), 
                typeof(RegisterComponentMessage),
                typeof(UnregisterComponentMessage), 
                typeof(WorkflowLoadedMessage),
                typeof(WorkflowUnloadedMessage)
            });
            broker.RegisterSocketForBackendMessages(this, new List<Type>
            {
                typeof(ComponentDisconnectedMessage)
            });
        }

        #endregion

        #region Method(s)


        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The broker socket was created by this device, so it is released here before the
                // base device is disposed.
                Broker.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        public override string ToString()
        {
            return "PriorityQueueDevice";
        }

        #region Inner Classes

        private class RegisterComponentMessageHandler : IMessageHandler
        {
            private readonly ICollection<string> _workers;

            public RegisterComponentMessageHandler(ICollection<string> workers)
            {
                _workers = workers;
            }

            public void Handle(Envelope envelope)
            {
                var message = (RegisterComponentMessage)envelope.Message;
                // Only components flagged as workers are recorded, and an address already in the
                // list is not added again.
                if (message.ComponentInfo.IsWorker && !_workers.Contains(message.ComponentInfo.Address))
                    _workers.Add(message.ComponentInfo.Address);
            }
        }

        private abstract class ComponentMessageHandler
        {
            protected ComponentMessageHandler(ICollection<string> workers, IDictionary<Guid, string> loadedWorkflows)
            {
                _workers = workers;
                _loadedWorkflows = loadedWorkflows;
            }

            private readonly IDictionary<Guid, string> _loadedWorkflows;
            private readonly ICollection<string> _workers;

            /// <summary>
            /// Removes the worker address, then every workflow instance mapped to that address. The
            /// matches are copied with ToArray first so the dictionary is not modified while it is
            /// being enumerated. With {A: w1, B: w2, C: w1} and w1, the map ends as {B: w2}.
            /// </summary>
            protected void RemoveLoadedWorkflows(string workerAddress)
            {
                if (_workers.Contains(workerAddress))
                    _workers.Remove(workerAddress);

                foreach (var worker in _loadedWorkflows.Where(worker => worker.Value == workerAddress).ToArray())
                {
                    _loadedWorkflows.Remove(worker);
                }
            }
        }

        private class UnregisterComponentMessageHandler : ComponentMessageHandler, IMessageHandler
        {
            public UnregisterComponentMessageHandler(ICollection<string> workers, IDictionary<Guid, string> loadedWorkflows)
                : base(workers, loadedWorkflows)
            {
            }

            public void Handle(Envelope envelope)
            {
                var message = (UnregisterComponentMessage)envelope.Message;
                // An unregister and a disconnect are treated the same way: the worker and all of
                // its loaded workflows are forgotten.
                RemoveLoadedWorkflows(message.ComponentInfo.Address);
            }
        }

        private class ComponentDisconnectedMessageHandler : ComponentMessageHandler, IMessageHandler
        {
            public ComponentDisconnectedMessageHandler(ICollection<string> workers, IDictionary<Guid, string> loadedWorkflows)
                : base(workers, loadedWorkflows)
            {
            }

            public void Handle(Envelope envelope)
            {
                var message = (ComponentDisconnectedMessage)envelope.Message;
                RemoveLoadedWorkflows(message.ComponentInfo.Address);
            }
        }

        /// <summary>
        /// Handle <see cref="TaskMessage"/> with different priority.
        /// </summary>
        private class TaskMessageHandler : IMessageHandler
        {
            private PriorityCollection<TaskMessage> _tasks;

            public TaskMessageHandler(PriorityCollection<TaskMessage> tasks)
            {
                _tasks = tasks;
            }

            public void Handle(Envelope envelope)
            {
                var message = (TaskMessage)envelope.Message;

                // Each priority goes to its own enqueue method. A value outside Low, Normal and
                // High matches no case, so that message is dropped without being queued.
                switch (message.Priority)
                {
                    case Priority.Low:
                        _tasks.EnqueueLow(message);
                        break;

                    case Priority.Normal:
                        _tasks.EnqueueNormal(message);
                        break;

                    case Priority.High:
                        _tasks.EnqueueHigh(message);
                        break;
                }
            }
        }

        /// <summary>
        /// Handle <see cref="TaskRequestMessage"/> received from a worker.
        /// </summary>
        private class TaskRequestMessageHandler : IMessageHandler
        {
            private readonly PriorityCollection<TaskMessage> _tasks;
            private readonly ICollection<string> _workers;
            private readonly IDictionary<Guid, string> _loadedWorkflows;

            private ZmqSocket Broker { get; set; }

            public TaskRequestMessageHandler(PriorityCollection<TaskMessage> tasks, ICollection<string> workers, ZmqSocket broker, IDictionary<Guid, string> loadedWorkflows)
            {
                _tasks = tasks;
                _workers = workers;
                Broker = broker;
                _loadedWorkflows = loadedWorkflows;
            }

            public void Handle(Envelope envelope)
            {
                var taskRequestMessage = (TaskRequestMessage)envelope.Message;

                // The requesting worker is identified by the first address frame of the envelope.
                // A request from an unregistered address gets no reply at all.
                var workerAddress = envelope.FirstAddress.GetString();
                if (!_workers.Contains(workerAddress))
                    return;

                // The incoming envelope is reused, so the reply keeps its address frames and only
                // its message is replaced. If no task qualifies, an empty array is still sent.
                envelope.Message = new TaskResponseMessage { TaskMessages = HandleTaskRequestMessage(taskRequestMessage, workerAddress).ToArray() };
                Broker.SendEnvelope(envelope);
            }

            /// <summary>
            /// Pick the tasks from the queue that the worker can take.
            /// </summary>
            private TaskMessage[] HandleTaskRequestMessage(TaskRequestMessage taskRequestMessage, string workerAddress)
            {
                var messages = new List<TaskMessage>();

                // Tasks are taken in the queue's enumeration order, and the loop stops at the
                // first task that does not qualify, so no later task is looked at. With 2 slots
                // and the queue [A, B, C, D], where C is a High user-action task whose workflow
                // this worker loaded and D is an ordinary task, A and B fill the slots. C is added
                // through the second rule, and D ends the loop, so the result is A, B and C.
                foreach (var taskMessage in _tasks)
                {
                    // A task goes to this worker only while the tasks already chosen are fewer
                    // than the free slots it reports.
                    if (taskRequestMessage.AvailableSlots > messages.Count && CanTakeRequest(workerAddress, taskMessage))
                    {
                        messages.Add(taskMessage);
                        continue;
                    }

                    // A High-priority user-action task can be taken even when no slots remain, as
                    // long as it belongs to this worker or to no loaded workflow.
                    if (taskMessage.Object is WorkflowUserActionRequestMessage && taskMessage.Priority == Priority.High &&
                        CanTakeRequest(workerAddress, taskMessage))
                    {
                        messages.Add(taskMessage);
                        continue;
                    }

                    // Reached when slots are full or a user-action task is bound to another
                    // worker; that task and everything after it stay queued.
                    break;
                }

                // The chosen tasks are removed only after enumeration has finished, so the queue
                // is not changed while it is being iterated.
                messages.ForEach(taskMessage => _tasks.Remove(taskMessage));

                return messages.ToArray();
            }

            private bool CanTakeRequest(string a_workerName, TaskMessage a_message)
            {
                // Only user-action requests are tied to a worker; any other task can go to
                // whichever worker asks.
                if (!(a_message.Object is WorkflowUserActionRequestMessage))
                {
                    return true;
                }

                // If the instance is recorded as loaded, only that worker (exact ordinal match)
                // may take it. An instance with no entry can go to any worker.
                if (_loadedWorkflows.TryGetValue(a_message.WorkflowInstanceId, out var value))
                {
                    return String.CompareOrdinal(value, a_workerName) == 0;
                }
                return true;
            }
        }

        private class WorkflowLoadedMessageHandler : IMessageHandler
        {
            private readonly IDictionary<Guid, string> _loadedWorkflows;

            public WorkflowLoadedMessageHandler(IDictionary<Guid, string> loadedWorkflows)
            {
                _loadedWorkflows = loadedWorkflows;
            }

            public void Handle(Envelope envelope)
            {
                var message = (WorkflowLoadedMessage)envelope.Message;

                // The first worker to report a load keeps the entry. A later load of the same
                // instance from another address is ignored and does not replace it.
                if (!_loadedWorkflows.ContainsKey(message.InstanceId))
                {
                    _loadedWorkflows.Add(message.InstanceId, envelope.FirstAddress.GetString());
                }
            }
        }

        private class WorkflowUnloadedMessageHandler : IMessageHandler
        {
            private readonly IDictionary<Guid, string> _loadedWorkflows;

            public WorkflowUnloadedMessageHandler(IDictionary<Guid, string> loadedWorkflows)
            {
                _loadedWorkflows = loadedWorkflows;
            }

            public void Handle(Envelope envelope)
            {
                var message = (WorkflowUnloadedMessage)envelope.Message;

                // The entry is removed whichever worker sends the unload. An unknown instance id
                // leaves the map unchanged.
                _loadedWorkflows.Remove(message.InstanceId);
            }
        }

        #endregion
    }
}
