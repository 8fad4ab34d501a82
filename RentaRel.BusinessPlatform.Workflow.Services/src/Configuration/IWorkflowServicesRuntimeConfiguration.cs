namespace RentaRel.BusinessPlatform.Workflow.Services.Configuration
{
  using System;
  using System.Collections.Generic;
  using RentaRel.WorkflowStateMachine;
  using RentaRel.Framework.Composition.Configuration;

  /// <summary>
  /// Adds the per-runtime extras: event subscribers and the transaction factory.
  /// </summary>
  public interface IWorkflowServicesRuntimeConfiguration : IWorkflowServicesConfiguration, IApplicationConfiguration
  {
    /// <summary>
    /// Event subscribers (shared across instances).
    /// For instances specific event subscribers use <see cref="ExtendedEventSubscribers"/>.
    /// </summary>
    ICollection<Func<IWorkflow, Guid, IEventSubscriber>> EventSubscribers { get; }

    /// <summary>
    /// Instance specific event subscribers.
    /// For shared event subscribers use <see cref="EventSubscribers"/>.
    /// </summary>
    ICollection<Func<IWorkflow, Guid, IEventSubscriber>> ExtendedEventSubscribers { get; }

    /// <summary>Transaction service factory.</summary>
    Func<IWorkflow, Guid, ITransactionService> TransactionService { get; set; }
  }
}
