/*
 * Runtime variant of the workflow services settings that adds a transaction service factory and
 * two lists of event subscriber factories, each taking the workflow and instance id.
 * ExtendedEventSubscribers reuses the base class's persistence, tracking and lock factories
 * alongside the diagnostic log and workflow context subscribers.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.StateMachine;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Configuration
{
    [PlatformConfigMetadata(PlatformElementType.Platform, typeof(IWorkflowServicesConfiguration), typeof(IWorkflowServicesRuntimeConfiguration))]
    internal class WorkflowServicesRuntimeConfiguration : WorkflowServicesConfiguration, IWorkflowServicesRuntimeConfiguration
    {
        public Func<IWorkflow, Guid, ITransactionService> TransactionService { get; set; }
            = GetTransactionService;

        public ICollection<Func<IWorkflow, Guid, IEventSubscriber>> EventSubscribers { get; } = new List<Func<IWorkflow, Guid, IEventSubscriber>>
        {
            GetDiagnosticLogSubscriber,
            GetWorkflowContextSubscriber,
        };

        /// <summary>
        /// This list holds the static methods themselves, not the settable PersistenceService,
        /// TrackingService or LockService properties, so replacing those delegates leaves it
        /// unchanged. Both collections are get-only but mutable, so callers may add or remove
        /// factories.
        /// </summary>
        public ICollection<Func<IWorkflow, Guid, IEventSubscriber>> ExtendedEventSubscribers { get; } = new List<Func<IWorkflow, Guid, IEventSubscriber>>
        {
            GetPersistenceService,
            GetTrackingService,
            GetLockService,
            GetDiagnosticLogSubscriber,
            GetWorkflowContextSubscriber,
        };

        private static ITransactionService GetTransactionService(IWorkflow a_workflow, Guid a_instanceId)
        {
            return new ExtendedTransactionService(a_workflow, a_instanceId);
        }

        private static IEventSubscriber GetDiagnosticLogSubscriber(IWorkflow a_workflow, Guid a_instanceId)
        {
            return new DiagnosticLogSubscriber(a_workflow, a_instanceId);
        }

        private static IEventSubscriber GetWorkflowContextSubscriber(IWorkflow a_workflow, Guid a_instanceId)
        {
            return new WorkflowContextSubscriber(a_workflow, a_instanceId);
        }
    }
}
