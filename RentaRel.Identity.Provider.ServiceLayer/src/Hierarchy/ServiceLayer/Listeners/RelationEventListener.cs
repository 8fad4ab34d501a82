/*
 * Hooks NHibernate's post-insert, post-update and post-delete events, and acts only when the
 * entity is a Relation<Person> or a Relation<Unit>. After an insert or update it asks the relation
 * repository to rebuild the slave's stored path in that hierarchy, using the event's session. It
 * then writes a history entry on the slave. A delete only writes history. Each history entry goes
 * through IHistoryService, which is resolved from ObjectBuilder, and is credited to the current
 * user's account id, or to -1.
 */
using System.Threading;
using System.Threading.Tasks;
using RentaRel.Framework;
using History.ServiceLayer.Interface;
using Hierarchy;
using Hierarchy.DomainModel;
using NHibernate;
using NHibernate.Event;

namespace Hierarchy.ServiceLayer.Listeners
{
    public partial class RelationEventListener : IPostUpdateEventListener, IPostInsertEventListener, IPostDeleteEventListener
    {
        /// <summary>
        /// Looked up from ObjectBuilder on every access, because this class caches nothing.
        /// </summary>
        private static IRelationRepository RelationRep
        {
            get { return ObjectBuilder.GetInstance<IRelationRepository>(); }
        }

        /// <summary>
        /// Person is tested before Unit, and any other entity type is ignored. Paths are rebuilt
        /// before the change is logged. The persister's property names and the old state are passed
        /// so the update log can refer to the previous values.
        /// </summary>
        public void OnPostUpdate(PostUpdateEvent a_event)
        {
            var item = a_event.Entity;

            var personRelation = item as Relation<Person>;
            if (personRelation != null)
            {
                UpdatePaths(personRelation, a_event.Session);
                LogUpdate(personRelation, a_event.Persister.PropertyNames, a_event.OldState);
                return;
            }

            var unitRelation = item as Relation<Unit>;
            if (unitRelation == null)
                return;

            UpdatePaths(unitRelation, a_event.Session);
            LogUpdate(unitRelation, a_event.Persister.PropertyNames, a_event.OldState);
        }

        /// <summary>
        /// Same flow as OnPostUpdate, except that an insert has no old state, so LogInsert gets
        /// only the relation.
        /// </summary>
        public void OnPostInsert(PostInsertEvent a_event)
        {
            var item = a_event.Entity;

            var personRelation = item as Relation<Person>;
            if (personRelation != null)
            {
                UpdatePaths(personRelation, a_event.Session);
                LogInsert(personRelation);
                return;
            }

            var unitRelation = item as Relation<Unit>;
            if (unitRelation == null)
                return;

            UpdatePaths(unitRelation, a_event.Session);
            LogInsert(unitRelation);
        }

        /// <summary>
        /// Deleting does not rebuild paths. It only logs, reading Master, Slave and Hierarchy from
        /// the deleted relation.
        /// </summary>
        public void OnPostDelete(PostDeleteEvent a_event)
        {
            var item = a_event.Entity;

            var personRelation = item as Relation<Person>;
            if (personRelation != null)
            {
                LogDelete(personRelation);
                return;
            }

            var unitRelation = item as Relation<Unit>;
            if (unitRelation == null)
                return;

            LogDelete(unitRelation);
        }

        /// <summary>
        /// Task.Run only skips the handler if the token is already cancelled before the handler
        /// starts. It cannot stop a handler that is already running. The same holds for the two
        /// async methods below.
        /// </summary>
        public Task OnPostUpdateAsync(PostUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            return Task.Run(() =>  OnPostUpdate(a_event), a_cancellationToken);
        }

        public Task OnPostInsertAsync(PostInsertEvent a_event, CancellationToken a_cancellationToken)
        {
            return Task.Run(() => OnPostInsert(a_event), a_cancellationToken);
        }

        public Task OnPostDeleteAsync(PostDeleteEvent a_event, CancellationToken a_cancellationToken)
        {
            return Task.Run(() => OnPostDelete(a_event), a_cancellationToken);
        }

        private void LogInsert<T>(Relation<T> a_relation)
            where T : HierarchyElement<T>
        {
            // The label depends only on the element type: one text for Unit and another for every
            // other T, such as Person.
            var masterTypeName = typeof (T) == typeof (Unit) ? "Jednostka nadrzędna" : "Przełożony";
            var master = a_relation.Master;
            var slave = a_relation.Slave;
            // Arguments: {0} is the hierarchy name, {1} the label, {2} the master's display name
            // or "(brak)" when Master is null, and {3} the slave's display name, which is why the
            // message starts with the slave. The entry is saved against the slave.
            SaveHistoryItem(slave, string.Format("{3} - włączenie w hierarchię \"{0}\". {1}: {2}",
                                                    a_relation.Hierarchy.Name,
                                                    masterTypeName,
                                                    master == null ? "(brak)" : master.DisplayName,
                                                    slave.DisplayName));
        }

        private void LogDelete<T>(Relation<T> a_relation)
            where T : HierarchyElement<T>
        {
            // Uses different labels and wording from LogInsert. Hierarchy and Slave are
            // dereferenced without checks, so they must be set on the deleted relation.
            var masterTypeName = typeof (T) == typeof (Unit) ? "Dotychczasowa jednostka nadrzędna" : "Dotychczasowy przełożony";
            var master = a_relation.Master;
            var slave = a_relation.Slave;
            SaveHistoryItem(slave, string.Format("{3} - usunięcie z hierarchii \"{0}\". {1}: {2}.",
                                                    a_relation.Hierarchy.Name,
                                                    masterTypeName,
                                                    master == null ? "(brak)" : master.DisplayName,
                                                    slave.DisplayName));
        }

        /// <summary>
        /// Does nothing when the relation or the session is null. The slave's id together with the
        /// hierarchy id selects the path to rebuild.
        /// </summary>
        private static void UpdatePaths<T>(Relation<T> a_relation, ISession a_session)
            where T : HierarchyElement<T>
        {
            if (a_relation != null && a_session != null)
                RelationRep.UpdatePath<Relation<T>>(a_relation.Slave.Id, a_relation.Hierarchy.Id, a_session);
        }

        /// <summary>
        /// Stores the creator id, the entity's Id, its ToString() text and the message.
        /// </summary>
        private void SaveHistoryItem(History.IHistoryEntity a_profile, string a_message)
        {
            ObjectBuilder.GetInstance<IHistoryService>()
                         .SaveHistoryItem(GetCreatorId(),
                                         a_profile.Id,
                                         a_profile.ToString(),
                                         a_message);
        }

        /// <summary>
        /// Returns -1 when the current user is not a UserInfo or has no AccountInfo.
        /// </summary>
        static int GetCreatorId()
        {
            var creatorId = -1;
            var user = RentaRel.Framework.AuthorizationProviders.AuthorizationProviderFactory.CurrentUser as RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.UserInfo;
            if (user != null && user.AccountInfo != null)
            {
                creatorId = user.AccountInfo.Id;
            }
            return creatorId;
        }
    }
}
