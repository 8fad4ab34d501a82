/*
 * Tracks connected components and the tasks in flight between them, fed by the services-host
 * broker on the inproc endpoint. Two maps are keyed by component address: _customers holds tasks a
 * component has sent, and _workers holds tasks handed to a worker. The broker routes registration,
 * task and completion messages from its frontend and task responses and disconnects from its
 * backend. Each message type goes to a handler that shares both maps by reference. When a task is
 * done or invalid, it is removed from both maps, and the result goes back to the customer through
 * BrokerSocket. When a component disconnects, its outstanding work is re-enqueued.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication.Messages;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using ZeroMQ;
using ZeroMQ.Devices;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices.Components
{
    internal class ComponentsDevice : SubscriberDevice
    {
        /// <summary>
        /// This is the connection back to the broker that carries done and invalid replies to
        /// customers. It is disposed with this device.
        /// </summary>
        private ZmqSocket BrokerSocket { get; set; }

        /// <summary>
        /// Maps a component address to the tasks it sent that have not yet been matched to a done
        /// or invalid reply. Every registered component gets an entry here, workers included.
        /// </summary>
        private readonly IDictionary<string, IList<TaskMessage>> _customers =
            new Dictionary<string, IList<TaskMessage>>();

        /// <summary>
        /// Maps a worker address to the tasks it was handed through task responses. Disconnect
        /// reads these tasks to re-enqueue them.
        /// </summary>
        private readonly IDictionary<string, IList<TaskMessage>> _workers =
            new Dictionary<string, IList<TaskMessage>>();

        public ComponentsDevice(ZmqContext context, ServicesHostBroker broker) : base(context, "inproc://ComponentsDevice")
        {
            // This must run before the done and invalid handlers are built, because they copy the
            // socket reference when constructed. Moving it later would give them null.
            BrokerSocket = broker.CreateSocketConnection();

            RegisterHandlerForMessage(typeof(RegisterComponentMessage),
                new RegisterComponentMessageHandler(_customers, _workers));

            RegisterHandlerForMessage(typeof(UnregisterComponentMessage),
                new UnregisterComponentMessageHandler(_customers, _workers));

            RegisterHandlerForMessage(typeof(ComponentDisconnectedMessage),
                new ComponentDisconnectedMessageHandler(_customers, _workers));


            RegisterHandlerForMessage(typeof(TaskMessage),
                new ComponentTaskMessageHandler(_customers, _workers));

            RegisterHandlerForMessage(typeof(TaskResponseMessage),
                new ComponentTaskResponseMessage(_customers, _workers));

            RegisterHandlerForMessage(typeof(TaskDoneMessage),
                new ComponentTaskDoneMessageHandler(BrokerSocket, _customers, _workers));

            RegisterHandlerForMessage(typeof(InvalidTaskMessage),
                new ComponentInvalidTaskMessageHandler(BrokerSocket, _customers, _workers));

            // Component-originated messages arrive from the broker's frontend. Task responses and
            // disconnect notices arrive from its backend, listed separately below.
            broker.RegisterSocketForFrontendMessages(this, new List<System.Type>
            {
                typeof(RegisterComponentMessage),
                typeof(UnregisterComponentMessage),
                typeof(TaskMessage),
                typeof(TaskDoneMessage),
                typeof(InvalidTaskMessage)
            });

            broker.RegisterSocketForBackendMessages(this,
                new[] {typeof(TaskResponseMessage), typeof(ComponentDisconnectedMessage)});
        }

        /// <summary>
        /// Shared base that stores the device's two maps. Mutations made by any handler are
        /// therefore seen by all of them.
        /// </summary>
        private abstract class ComponentMessageHandler
        {
            protected readonly IDictionary<string, IList<TaskMessage>> _customers;
            protected readonly IDictionary<string, IList<TaskMessage>> _workers;

            protected ComponentMessageHandler(IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers)
            {
                _customers = customers;
                _workers = workers;
            }
        }

        private class RegisterComponentMessageHandler : ComponentMessageHandler, IMessageHandler
        {
            public RegisterComponentMessageHandler(IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers) : base(customers, workers)
            {
            }

            /// <summary>
            /// Register and task handlers key on the envelope's first address. Unregister and
            /// disconnect key on ComponentInfo.Address, so the two must hold the same string for
            /// entries to be removed.
            /// </summary>
            public void Handle(Envelope envelope)
            {
                var message = (RegisterComponentMessage) envelope.Message;
                if (message.ComponentInfo.IsWorker)
                {
                    // Repeated registration of the same worker is ignored. Expired activations are
                    // re-enqueued only on its first registration.
                    if (!_workers.ContainsKey(envelope.FirstAddress.GetString()))
                    {
                        _workers.Add(envelope.FirstAddress.GetString(), new List<TaskMessage>());

                        var activationExpiredService = ObjectBuilder.GetInstance<ActivationExpiredService>();

                        //The new worker might be able to execute some expired activations
                        using (SimpleDataContextManager.ContinueScoped())
                        {
                            activationExpiredService.EnqueueExpiredActivations();
                        }
                    }
                }

                // Every component, including a worker, is also recorded as a customer, so any
                // component can send tasks.
                if (!_customers.ContainsKey(envelope.FirstAddress.GetString()))
                {
                    _customers.Add(envelope.FirstAddress.GetString(), new List<TaskMessage>());
                }
            }
        }

        private class UnregisterComponentMessageHandler : ComponentMessageHandler, IMessageHandler
        {
            public UnregisterComponentMessageHandler(IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers) : base(customers, workers)
            {
            }

            /// <summary>
            /// The component is deleted from the available-components store even if it is in
            /// neither map.
            /// </summary>
            public void Handle(Envelope envelope)
            {
                var message = (UnregisterComponentMessage) envelope.Message;
                var componentsService = ObjectBuilder.GetInstance<IAvailableComponentsService>();
                using (SimpleDataContextManager.ContinueScoped())
                {
                    componentsService.DeleteComponent(message.ComponentInfo);
                }

                // Unlike a disconnect, an unregistering worker's outstanding task list is dropped,
                // not re-enqueued. Only expired activations for its owner are re-enqueued.
                if (_workers.ContainsKey(message.ComponentInfo.Address))
                {
                    _workers.Remove(message.ComponentInfo.Address);

                    var activationExpiredService = ObjectBuilder.GetInstance<ActivationExpiredService>();

                    //The network load has obviously been changed
                    using (SimpleDataContextManager.ContinueScoped())
                    {
                        activationExpiredService.EnqueueExpiredActivations(message.ComponentInfo.OwnerId);
                    }
                }

                if (_customers.ContainsKey(message.ComponentInfo.Address))
                {
                    _customers.Remove(message.ComponentInfo.Address);
                }
            }
        }

        private class ComponentDisconnectedMessageHandler : ComponentMessageHandler, IMessageHandler
        {
            public ComponentDisconnectedMessageHandler(IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers) : base(customers, workers)
            {
            }

            /// <summary>
            /// A disconnect deletes the component and then re-enqueues its in-flight work on both
            /// the worker side and the customer side.
            /// </summary>
            public void Handle(Envelope envelope)
            {
                var message = (ComponentDisconnectedMessage) envelope.Message;
                var componentsService = ObjectBuilder.GetInstance<IAvailableComponentsService>();

                using (SimpleDataContextManager.ContinueScoped())
                {
                    componentsService.DeleteComponent(message.ComponentInfo);
                }

                if (_workers.ContainsKey(message.ComponentInfo.Address))
                {
                    var quecenService = ObjectBuilder.GetInstance<ITaskMessageQueueService>();
                    // The worker's tasks are read from the map here, so the Remove below must come
                    // after this step.
                    quecenService.EnqueueTasks(_workers[message.ComponentInfo.Address]);

                    var activationExpiredService = ObjectBuilder.GetInstance<ActivationExpiredService>();
                    //The network load has obviously been changed
                    using (SimpleDataContextManager.ContinueScoped())
                    {
                        activationExpiredService.EnqueueExpiredActivations(message.ComponentInfo.OwnerId);
                    }

                    _workers.Remove(message.ComponentInfo.Address);
                }

                if (_customers.ContainsKey(message.ComponentInfo.Address))
                {
                    var initializationService =
                        ObjectBuilder.GetInstance<PersistedTasksInitializationService>();
                    using (SimpleDataContextManager.ContinueScoped())
                    {
                        // Persisted tasks for this customer are re-enqueued by address. The
                        // in-memory customer list is then discarded.
                        initializationService.EnqueuePersistedTasks(message.ComponentInfo.Address);
                    }

                    _customers.Remove(message.ComponentInfo.Address);
                }
            }
        }

        private class ComponentTaskMessageHandler : ComponentMessageHandler, IMessageHandler
        {
            public ComponentTaskMessageHandler(IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers) : base(customers, workers)
            {
            }

            public void Handle(Envelope envelope)
            {
                var taskMessage = (TaskMessage) envelope.Message;
                // A sender listed in both maps gets the task recorded once, as a customer, since a
                // task it sends is not work handed to it.
                if (_workers.ContainsKey(envelope.FirstAddress.GetString()) &&
                    !_customers.ContainsKey(envelope.FirstAddress.GetString()))
                {
                    _workers[envelope.FirstAddress.GetString()].Add(taskMessage);
                }

                // A task from an address in neither map is not recorded.
                if (_customers.ContainsKey(envelope.FirstAddress.GetString()))
                {
                    _customers[envelope.FirstAddress.GetString()].Add(taskMessage);
                }
            }
        }

        private class ComponentTaskResponseMessage : ComponentMessageHandler, IMessageHandler
        {
            public ComponentTaskResponseMessage(IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers) : base(customers, workers)
            {
            }

            /// <summary>
            /// The first address on a backend response is the worker that received the tasks.
            /// Responses without tasks, or for unknown workers, are ignored.
            /// </summary>
            public void Handle(Envelope envelope)
            {
                var message = (TaskResponseMessage) envelope.Message;

                if (message.HasTask && _workers.ContainsKey(envelope.FirstAddress.GetString()))
                {
                    foreach (var taskMessage in message.TaskMessages)
                    {
                        // Each task in the response is appended without a duplicate check.
                        _workers[envelope.FirstAddress.GetString()].Add(taskMessage);
                    }
                }
            }
        }

        private abstract class SendToCustomerComponentMessageHandler : ComponentMessageHandler
        {
            private ZmqSocket Broker { get; set; }

            protected SendToCustomerComponentMessageHandler(ZmqSocket broker,
                IDictionary<string, IList<TaskMessage>> customers, IDictionary<string, IList<TaskMessage>> workers) :
                base(customers, workers)
            {
                Broker = broker;
            }

            /// <summary>
            /// Matches a completed task to its customer by Id and removes it from both sides. For
            /// example, if worker W holds task 5 and customer C holds task 5, a reply from W for
            /// task 5 removes both entries and returns C. It returns null if the sender is not a
            /// worker or does not hold the Id. In that case no customer list is changed.
            /// </summary>
            protected string FindCustomer(Envelope envelope, TaskMessage message)
            {
                if (_workers.ContainsKey(envelope.FirstAddress.GetString()))
                {
                    var taskMessages = _workers[envelope.FirstAddress.GetString()];
                    var task = taskMessages.FirstOrDefault(task1 => task1.Id == message.Id);

                    if (task == null)
                    {
                        return null;
                    }

                    taskMessages.Remove(task);

                    // The first customer found holding the Id wins. If none holds it, the task is
                    // still gone from the worker, and null is returned.
                    foreach (var customer in _customers)
                    {
                        var taskMessage = customer.Value.FirstOrDefault(task1 => task1.Id == task.Id);

                        if (taskMessage != null)
                        {
                            customer.Value.Remove(taskMessage);
                            return customer.Key;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Builds a new envelope around the reply, adding the customer frame first and then the
            /// task's client address, and sends it through the broker connection.
            /// </summary>
            protected void SendToCustomer(Message message, string customer, string clientAddress)
            {
                var envelope = new Envelope(message);
                envelope.AddAddress(customer.GetFrame());
                envelope.AddAddress(clientAddress.GetFrame());
                Broker.SendEnvelope(envelope);
            }
        }

        private class ComponentTaskDoneMessageHandler : SendToCustomerComponentMessageHandler, IMessageHandler
        {
            public ComponentTaskDoneMessageHandler(ZmqSocket broker, IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers) : base(broker, customers, workers)
            {
            }

            /// <summary>
            /// FindCustomer runs before the Async check, so async tasks are also cleared from both
            /// maps. They simply get no reply.
            /// </summary>
            public void Handle(Envelope envelope)
            {
                var message = (TaskDoneMessage) envelope.Message;
                var customer = FindCustomer(envelope, message.TaskMessage);

                if (!string.IsNullOrEmpty(customer) && !message.TaskMessage.Async)
                {
                    SendToCustomer(message, customer, message.TaskMessage.ClientAddress);
                }
            }
        }

        private class ComponentInvalidTaskMessageHandler : SendToCustomerComponentMessageHandler, IMessageHandler
        {
            public ComponentInvalidTaskMessageHandler(ZmqSocket broker, IDictionary<string, IList<TaskMessage>> customers,
                IDictionary<string, IList<TaskMessage>> workers) : base(broker, customers, workers)
            {
            }

            /// <summary>
            /// This uses the same matching and reply rules as the done handler, but forwards the
            /// InvalidTaskMessage.
            /// </summary>
            public void Handle(Envelope envelope)
            {
                var message = (InvalidTaskMessage) envelope.Message;
                var customer = FindCustomer(envelope, message.TaskMessage);

                if (!string.IsNullOrEmpty(customer) && !message.TaskMessage.Async)
                {
                    SendToCustomer(message, customer, message.TaskMessage.ClientAddress);
                }
            }
        }

        /// <summary>
        /// BrokerSocket is owned by this device, so it is released here, before the base device is
        /// disposed.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BrokerSocket.Dispose();
            }

            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return nameof(ComponentsDevice);
        }
    }
}
