/*
 * Records a profile's unit assignments in the history log whenever NHibernate finishes updating a
 * collection. OnPostUpdateCollection compares the collection's current contents with the snapshot
 * NHibernate stored when the collection was loaded. It writes one entry listing the units added
 * and one listing the units removed. Both entries go through SaveHistoryItem, stamped with the
 * current user's account id from GetCreatorId.
 */
namespace ProfileToHierarchy.ServiceLayer.Listeners
{
    using History;
    using History.ServiceLayer.Interface;
    using NHibernate.Event;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Vip.DomainModel.ProfileToUnit;
    using Vip.DomainModel.Role;
    using RentaRel.Framework;
    using RentaRel.Framework.AuthorizationProviders;

    public class ProfileToHierarchyEventListener : IPostCollectionUpdateEventListener
    {
        public void OnPostUpdateCollection(PostCollectionUpdateEvent @event)
        {
            Profile profile = @event.AffectedOwnerOrNull as Profile;

            // Only collections owned by a Profile are tracked; every other collection update
            // passes through untouched.
            if (profile == null) return;

            var collection = @event.Collection;
            var modifiedCollection = collection as ICollection<Profile2Unit>;
            if (modifiedCollection == null) return;

            // StoredSnapshot holds the elements as they were loaded, so set differences against it
            // give what this update added and removed; Except relies on how Profile2Unit defines
            // equality.
            var clone = collection.StoredSnapshot as ICollection;
            var storedCollection = clone.Cast<Profile2Unit>().ToList();

            if (modifiedCollection.Except(storedCollection).Any())
            {
                string text =
                    $"Przypisanie profilu do jednostki: {string.Join(",", modifiedCollection.Except(storedCollection).Select(r => $"'{r.Unit.Name}'"))}.";
                SaveHistoryItem(profile, text);
            }
            if (storedCollection.Except(modifiedCollection).Any())
            {
                string text =
                    $"Usunięcie profilu z jednostki: {string.Join(",", storedCollection.Except(modifiedCollection).Select(r => $"'{r.Unit.Name}'"))}.";
                SaveHistoryItem(profile, text);
            }
        }

        /// <summary>
        /// Runs the synchronous handler on the calling thread and returns the task after it has
        /// already finished.
        /// </summary>
        public Task OnPostUpdateCollectionAsync(PostCollectionUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            var task = new Task(() =>
            {
                OnPostUpdateCollection(a_event);
            }, a_cancellationToken);
            if (!a_cancellationToken.IsCancellationRequested)
                task.RunSynchronously();
            return task;
        }

        private void SaveHistoryItem(IHistoryEntity a_profile, string a_message)
        {
            // The history service is resolved from ObjectBuilder on every call rather than kept in
            // a field.
            IHistoryService historyService = ObjectBuilder.GetInstance<IHistoryService>();

            historyService.SaveHistoryItem(GetCreatorId(), a_profile.Id, a_profile.ToString(), a_message);
        }

        private static int GetCreatorId()
        {
            // -1 is the creator id saved when the current user is not a UserInfo or has no
            // AccountInfo.
            int creatorId = -1;
            var user = AuthorizationProviderFactory.CurrentUser as RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.UserInfo;
            if (user != null && user.AccountInfo != null)
                creatorId = user.AccountInfo.Id;
            return creatorId;
        }
    }
}
