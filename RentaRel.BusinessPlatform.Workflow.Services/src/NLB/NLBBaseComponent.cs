/*
 * Registers the task, lock and component-availability services that every NLB host variant shares,
 * and adds the WORKFLOW_TASKS data context backed by an ADO factory. Subclasses call
 * base.Initialize first and then register their own data context manager and devices. TearDown
 * does nothing here. DisposeObject gives subclasses a way to dispose resolved objects that
 * tolerates null.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB
{
    public abstract class NLBBaseComponent : IApplicationComponent
    {
        public virtual void Initialize()
        {
            ObjectBuilder.RegisterType<ITaskMessageService, TaskMessageService>(Scope.Prototype);
            ObjectBuilder.RegisterType<ITaskMessageSender, TaskMessageSender>(Scope.Prototype);
            ObjectBuilder.RegisterType<ITaskPersister, TaskPersister>(Scope.Prototype);
            ObjectBuilder.RegisterType<ITaskManager, DefaultTaskManager>(Scope.Prototype);

            ObjectBuilder.RegisterType<ITaskLockService, TaskLockService>(Scope.Prototype);

            ObjectBuilder.RegisterType<IAvailableComponentsService, AvailableComponentsService>(Scope.Prototype);

            var configuration = DataContextSettings.GetSettings();
            // The context name added to the settings must match the key used for the factory below
            // and for the IDataContextManager registrations in the subclasses.
            configuration.Contexts.Add(new DataContextElement("WORKFLOW_TASKS", "CONNECT_STRING"));
            ObjectBuilder.RegisterType<IDataContextFactory, Framework.Data.ADO.ADODataContextFactory>("WORKFLOW_TASKS", Scope.Prototype);
        }

        public virtual void TearDown()
        {
        }

        protected void DisposeObject(IDisposable a_disposable)
        {
            a_disposable?.Dispose();
        }
    }
}
