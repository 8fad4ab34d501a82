/*
 * Writes audit history entries for Profile entities from NHibernate events: inserts, scalar field
 * changes before an update, and additions or removals in a profile's role collection. Each handler
 * ignores entities that are not profiles and builds a Polish message from the event state. It
 * passes that message to SaveHistoryItem, which resolves the history service and stamps the entry
 * with the current user's account id. The Async handlers check cancellation and then run the
 * matching synchronous handler.
 */
using System;
using History.ServiceLayer.Interface;
using NHibernate;
using NHibernate.Collection;
using NHibernate.Event;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.Framework;
using Vip.DomainModel.Role;
using Vip.DomainModel.Hierarchy;
using Vip.DomainModel.Account;
using Vip.DomainModel.Application;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;



namespace Role.ServiceLayer.Listeners
{
    public class ProfileEventListener : IPostCollectionUpdateEventListener, IPreUpdateEventListener, IPostInsertEventListener
    {
        public void OnPostUpdateCollection(PostCollectionUpdateEvent @event)
        {
            Profile profile = @event.AffectedOwnerOrNull as Profile;
            if (profile == null)
            {
                return;
            }

            IPersistentCollection collection = @event.Collection;
            ICollection<Vip.DomainModel.Role.Role> roles = collection as ICollection<Vip.DomainModel.Role.Role>;
            if (roles == null)
            {
                return;
            }

            // The stored snapshot holds the collection as it was loaded, and comparing counts with
            // it decides the entry. More roles now logs the added ones, and fewer logs the removed
            // ones. An equal count, such as one role swapped for another, writes nothing.
            IList<Vip.DomainModel.Role.Role> before = (collection.StoredSnapshot as ICollection).Cast<Vip.DomainModel.Role.Role>().ToList();
            if (roles.Count > before.Count)
            {
                // Example: snapshot {A} and current {A, B} give "Przypisanie do profilu roli:
                // 'B'.", and several names are joined by commas.
                this.SaveHistoryItem(profile, string.Format("Przypisanie do profilu roli: {0}.",
                    string.Join(",", roles.Except(before).Select(r => string.Format("'{0}'", r.Name)))));
            }
            else if (before.Count > roles.Count)
            {
                this.SaveHistoryItem(profile, string.Format("Usunięcie z profilu roli: {0}.",
                    string.Join(",", before.Except(roles).Select(r => string.Format("'{0}'", r.Name)))));
            }
        }

        public void OnPostInsert(PostInsertEvent a_event)
        {
            Profile u = a_event.Entity as Profile;

            if (u == null)
            {
                return;
            }

            // State and PropertyNames are read by the same index, one value per mapped property.
            string insertLog = this.CreateInsertLog(a_event.State, a_event.Persister.PropertyNames);

            // An empty log means none of the listed properties were present, and no history entry
            // is written.
            if (!string.IsNullOrEmpty(insertLog))
            {
                this.SaveHistoryItem(u, "Dodano nowy profil. " + insertLog);
            }
        }

        /// <summary>
        /// Returning false lets NHibernate go on with the update, while true would veto it. The
        /// listener only records changes, so it returns false on both paths.
        /// </summary>
        public bool OnPreUpdate(PreUpdateEvent a_event)
        {
            Profile u = a_event.Entity as Profile;

            if (u == null)
            {
                return false;
            }

            // OldState holds the values as loaded, and State holds the values about to be written.
            string diff = this.CreateUpdateLog(a_event.OldState, a_event.State, a_event.Persister.PropertyNames);

            if (!string.IsNullOrEmpty(diff))
            {
                this.SaveHistoryItem(u, "Modyfikacja profilu. " + diff);
            }

            return false;
        }

        /// <summary>
        /// Cancellation is checked once, before the synchronous handler runs. After that the work
        /// cannot be cancelled, and the result comes back as an already completed task.
        /// </summary>
        public Task<bool> OnPreUpdateAsync(PreUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            if (a_cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled<bool>(a_cancellationToken);
            }

            return Task.FromResult(this.OnPreUpdate(a_event));
        }

        public Task OnPostInsertAsync(PostInsertEvent a_event, CancellationToken a_cancellationToken)
        {
            if (a_cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(a_cancellationToken);
            }

            this.OnPostInsert(a_event);
            return Task.CompletedTask;
        }

        public Task OnPostUpdateCollectionAsync(PostCollectionUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            if (a_cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(a_cancellationToken);
            }

            this.OnPostUpdateCollection(a_event);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns -1 when the current user is not a UserInfo or has no AccountInfo, and otherwise
        /// returns that account's id.
        /// </summary>
        private static int GetCreatorId()
        {
            int creatorId = -1;
            UserInfo user = AuthorizationProviderFactory.CurrentUser as UserInfo;
            if (user != null && user.AccountInfo != null)
            {
                creatorId = user.AccountInfo.Id;
            }

            return creatorId;
        }

        private void SaveHistoryItem(History.IHistoryEntity a_profile, string a_message)
        {
            // The history service is resolved on each call. The entry stores the creator id, the
            // entity id, the entity's ToString text and the message.
            ObjectBuilder.GetInstance<IHistoryService>().SaveHistoryItem(GetCreatorId(), a_profile.Id, a_profile.ToString(), a_message);
        }

        private string CreateInsertLog(object[] a_state, string[] a_properties)
        {
            StringBuilder sb = new StringBuilder();
            // The loop runs over a_state, so a_properties must have at least as many entries.
            for (int i = 0; i < a_state.Length; i++)
            {
                sb.Append(this.GetInsertDescription(a_properties[i], a_state[i]));
            }

            return sb.ToString();
        }

        private string CreateUpdateLog(object[] a_oldState, object[] a_state, string[] a_properties)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < a_oldState.Length; i++)
            {
                sb.Append(this.GetChangeDescription(a_properties[i], a_oldState[i], a_state[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only the five scalar fields and the Application and Account references produce text, and
        /// each line ends with a newline. Example: Name "Admins" gives "Wartość pola 'Nazwa':
        /// 'Admins'.", and a null Description prints '(brak)'.
        /// </summary>
        private string GetInsertDescription(string a_property, object a_val)
        {
            switch (a_property)
            {
                case "Name":
                case "Description":
                case "ProfileType":
                case "ActiveTo":
                case "ActiveFrom":
                    return string.Format("Wartość pola '{0}': '{1}'.{2}", GetPropertyDescription(a_property), a_val ?? "(brak)", Environment.NewLine);
                case "Application":
                    // A missing application or account adds nothing, rather than a '(brak)' line.
                    Vip.DomainModel.Application.Application app = a_val as Vip.DomainModel.Application.Application;
                    if (app == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return string.Format("Powiązana aplikacja: '{0}' (ID = {1}).{2}", app.Name, app.Id, Environment.NewLine);
                    }
                case "Account":
                    Vip.DomainModel.Account.Account acc = a_val as Vip.DomainModel.Account.Account;
                    if (acc == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return string.Format("Powiązane konto: '{0}' (ID = {1}).{2}", acc.Name, acc.Id, Environment.NewLine);
                    }
                default:
                    return string.Empty;
            }
        }

        private string GetChangeDescription(string a_property, object a_old, object a_val)
        {
            // Values are compared by their ToString text, with null treated as empty, so null and
            // an empty string count as no change.
            var oldValue =  a_old != null ? a_old.ToString() : string.Empty;
            var newValue = a_val != null ? a_val.ToString() : string.Empty;

            Vip.DomainModel.Application.Application app = a_old as Vip.DomainModel.Application.Application;
            UnitType ut = a_old as UnitType;

            // An Application or UnitType old value enters the switch even when its text is
            // unchanged. The switch returns text only for the five scalar names, so those
            // references still give an empty string. Example: Name "A" changed to "B" gives
            // "Zmiana wartości pola 'Nazwa': 'A' na 'B'."
            if (oldValue != newValue || app != null || ut != null)
            {
                switch (a_property)
                {
                    case "Name":
                    case "Description":
                    case "ActiveTo":
                    case "ActiveFrom":
                    case "ProfileType":
                        return string.Format("Zmiana wartości pola '{0}': '{1}' na '{2}'.{3}", GetPropertyDescription(a_property), a_old ?? "(brak)", a_val ?? "(brak)", Environment.NewLine);
                    default:
                        return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the property names used in the messages to their Polish labels, and any other name
        /// gives an empty label.
        /// </summary>
        private static string GetPropertyDescription(string a_property)
        {
            switch (a_property)
            {
                case "Name":
                    return "Nazwa";
                case "Description":
                    return "Opis";
                case "ActiveFrom":
                    return "Aktywny od";
                case "ActiveTo":
                    return "Aktywny do";
                case "ProfileType":
                    return "Typ profilu";
                default:
                    return string.Empty;
            }
        }        
    }
}
