/*
 * NHibernate listener that records password values in the password history when a
 * PasswordAuthentication row is inserted, or updated with a changed second state value. Both paths
 * read the entity's non-public Password property by reflection and pass it to the history service,
 * which is fetched from ObjectBuilder on each call.
 */
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Account.ServiceLayer.Interfaces;
using NHibernate.Event;
using Vip.DomainModel.Account;
using RentaRel.Framework;

namespace Account.ServiceLayer.Listeners
{
    public class PasswordHistoryEventListener : IPostInsertEventListener, IPreUpdateEventListener
    {
        private static IPasswordHistoryServiceLayer PasswordHistoryServiceLayer
        {
            get { return ObjectBuilder.GetInstance<IPasswordHistoryServiceLayer>(); }
        }

        public bool OnPreUpdate(PreUpdateEvent @event)
        {
            if ((@event.Entity as PasswordAuthentication) is PasswordAuthentication authentication)
            {
                // Only a change in the value at state index 1 triggers a save; other updates pass
                // through untouched.
                if (@event.OldState[1] != @event.State[1])
                {
                    SavePassword(authentication);
                }
            }

            return false; //if return true update will be cancelled.
        }

        /// <summary>
        /// Checks for cancellation once, then runs the synchronous handler; the returned task is
        /// already complete.
        /// </summary>
        public Task<bool> OnPreUpdateAsync(PreUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            a_cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(OnPreUpdate(a_event));
        }

        public void OnPostInsert(PostInsertEvent @event)
        {
            if ((@event.Entity as PasswordAuthentication) is PasswordAuthentication authentication)
            {
                SavePassword(authentication);
            }
        }

        public Task OnPostInsertAsync(PostInsertEvent a_event, CancellationToken a_cancellationToken)
        {
            a_cancellationToken.ThrowIfCancellationRequested();
            OnPostInsert(a_event);
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// GetProperty looks for a non-public instance or static Password property on the runtime
        /// type. The value goes to SaveHashedPassword, so the history stores it exactly as read.
        /// </summary>
        private static void SavePassword(IAuthenticationProvider a_Authentication)
        {
            string password =
                a_Authentication.GetType()
                    .GetProperty("Password", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic)
                    .GetValue(a_Authentication, null) as string;

            PasswordHistoryServiceLayer.SaveHashedPassword(a_Authentication.Account.Id, password);
        }
    }
}
