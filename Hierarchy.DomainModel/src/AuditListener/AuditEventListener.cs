/*
 * Stamps audit fields on entities that implement IAuditEntity before NHibernate inserts or updates
 * them. The user id comes from the authorization provider's current user, and -1 is used when no
 * account id can be read or the call runs inside a WCF operation context. Each value is written
 * both into the event's state array, which NHibernate persists, and onto the entity itself so the
 * object in memory matches. The async members run the same synchronous logic.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using NHibernate.Event;
using NHibernate.Persister.Entity;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

namespace AuditListener
{
    public class AuditEventListener : IPreUpdateEventListener, IPreInsertEventListener
    {
        #region IPreUpdateEventListener Members

        public bool OnPreUpdate(PreUpdateEvent a_event)
        {
            var entity = a_event.Entity as IAuditEntity;
            if (entity != null)
            {
                var modifier = -1;
                var now = DateTime.UtcNow;

                // OperationContext.Current is non-null inside a WCF service call, and then the
                // modifier stays -1 even when a user is known.
                if (OperationContext.Current == null && AuthorizationProviderFactory.CurrentUser != null)
                    if (AuthorizationProviderFactory.CurrentUser is UserInfo userInfo
                        && userInfo.AccountInfo != null)
                        modifier = userInfo.AccountInfo.Id;

                Set(a_event.Persister, a_event.State, "Modified", now);
                Set(a_event.Persister, a_event.State, "Modifier", modifier);

                entity.Modifier = modifier;
                entity.Modified = now;
            }

            // False lets NHibernate go on; true would veto the update.
            return false;
        }

        public bool OnPreInsert(PreInsertEvent a_event)
        {
            var entity = a_event.Entity as IAuditEntity;
            if (entity != null)
            {
                var modifier = -1;
                var now = DateTime.UtcNow;

                if (OperationContext.Current == null && AuthorizationProviderFactory.CurrentUser != null)
                    if (AuthorizationProviderFactory.CurrentUser is UserInfo userInfo
                          && userInfo.AccountInfo != null)
                        modifier = userInfo.AccountInfo.Id;

                // An insert sets the creation and modification fields to the same time and user.
                Set(a_event.Persister, a_event.State, "Modified", now);
                Set(a_event.Persister, a_event.State, "Created", now);
                Set(a_event.Persister, a_event.State, "Modifier", modifier);
                Set(a_event.Persister, a_event.State, "Creator", modifier);

                entity.Modifier = modifier;
                entity.Creator = modifier;
                entity.Modified = now;
                entity.Created = now;
            }

            return false;
        }

        #endregion

        #region IPreUpdateEventListener Members

        public Task<bool> OnPreUpdateAsync(PreUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            // Returns a cancelled task before doing any work; otherwise the result is already
            // complete.
            if (a_cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<bool>(a_cancellationToken);

            return Task.FromResult(OnPreUpdate(a_event));
        }

        #endregion

        #region IPreInsertEventListener Members

        public Task<bool> OnPreInsertAsync(PreInsertEvent a_event, CancellationToken a_cancellationToken)
        {
            if (a_cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<bool>(a_cancellationToken);

            return Task.FromResult(OnPreInsert(a_event));
        }

        #endregion

        /// <summary>
        /// Writes the value at the index of the mapped property with this name; an entity without
        /// such a mapped property is left unchanged by this call.
        /// </summary>
        private static void Set(IEntityPersister a_persister, object[] a_state, string a_propertyName, object a_value)
        {
            var index = Array.IndexOf(a_persister.PropertyNames, a_propertyName);
            if (index == -1)
                return;

            a_state[index] = a_value;
        }
    }
}
