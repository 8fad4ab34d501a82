/*
 * Hooks NHibernate's post-insert, post-update and post-delete events and turns each into a version
 * record. Each handler passes the entity's runtime type, its id and the matching Operation to the
 * version service. The asynchronous handlers check for cancellation once, run the synchronous
 * handler and return an already completed task.
 */
namespace History.ServiceLayer.Listeners
{
    using System.Threading.Tasks;
    using History.DomainModel;
    using History.ServiceLayer.Interface;
    using NHibernate.Event;
    using RentaRel.Framework;

    public class VersionEventListener : IPostUpdateEventListener, IPostInsertEventListener, IPostDeleteEventListener
    {
        /// <summary>
        /// The service is resolved from ObjectBuilder on every access rather than cached, so each
        /// event uses whatever instance the container returns at that moment.
        /// </summary>
        private static IVersionService VersionService => ObjectBuilder.GetInstance<IVersionService>();
        
        public void OnPostUpdate(PostUpdateEvent a_event)
        {
            SaveEntityVersion(a_event.Entity.GetType(), a_event.Id, Operation.Update);
        }

        public void OnPostInsert(PostInsertEvent a_event)
        {
            // Inserts whose id is a Guid are skipped, while updates and deletes of such entities
            // are still recorded.
            if (a_event.Id is System.Guid)
            {
                return;
            }

            SaveEntityVersion(a_event.Entity.GetType(), a_event.Id, Operation.Insert);
        }

        public void OnPostDelete(PostDeleteEvent a_event)
        {
            SaveEntityVersion(a_event.Entity.GetType(), a_event.Id, Operation.Delete);
        }

        public Task OnPostUpdateAsync(PostUpdateEvent a_event, System.Threading.CancellationToken a_cancellationToken)
        {
            // Cancellation is honoured only before the work starts; once the synchronous call
            // begins, it runs to completion.
            a_cancellationToken.ThrowIfCancellationRequested();
            OnPostUpdate(a_event);
            return Task.CompletedTask;
        }

        public Task OnPostInsertAsync(PostInsertEvent a_event, System.Threading.CancellationToken a_cancellationToken)
        {
            a_cancellationToken.ThrowIfCancellationRequested();
            OnPostInsert(a_event);
            return Task.CompletedTask;
        }

        public Task OnPostDeleteAsync(PostDeleteEvent a_event, System.Threading.CancellationToken a_cancellationToken)
        {
            a_cancellationToken.ThrowIfCancellationRequested();
            OnPostDelete(a_event);
            return Task.CompletedTask;
        }

        private static void SaveEntityVersion(System.Type a_entityType, System.Object a_id, Operation a_operation)
        {
            VersionService.SaveModificationHistory(a_entityType, a_id, a_operation);
        }
    }
}
