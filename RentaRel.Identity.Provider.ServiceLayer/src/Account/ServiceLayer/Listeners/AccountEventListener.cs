/*
 * Records history entries for Account entities, as an NHibernate listener that turns the
 * persister's state arrays into readable Polish text and saves it through the history service. On
 * insert, each property value goes through GetInsertDescription; on update, each old and new pair
 * goes through GetChangeDescription. Nested Address and ContactPerson values are expanded by
 * reflecting over their public properties and recursing. Labels come from PolishResource via
 * GetPropertyDescription, and an entry is saved only when the built text is non-empty. The async
 * overloads run the synchronous handlers inline and wrap the outcome in a completed, cancelled or
 * faulted task.
 */
using System;
using System.Reflection;
using History.ServiceLayer.Interface;
using NHibernate.Event;
using RentaRel.Framework;
using Vip.DomainModel.Account;
using History;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web;
using UserCollector = RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Threading;
using RentaRel.Identity.Provider.ServiceLayer.Account.Resource;
using System.Text;
using static System.Environment;

namespace Account.ServiceLayer.Listeners
{
    /// <summary>
    /// Records readable history entries when an account is inserted or when its tracked fields
    /// change.
    /// </summary>
    public class AccountEventListener : IPostInsertEventListener, IPreUpdateEventListener
    {
        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        private static IHistoryService HistoryService { get { return ObjectBuilder.GetInstance<IHistoryService>(); } }

        /// <summary>
        /// Runs after the row is inserted. The as-cast means every entity type other than Account
        /// passes through without any history entry.
        /// </summary>
        public void OnPostInsert(PostInsertEvent a_event)
        {
            Vip.DomainModel.Account.Account entity = a_event.Entity as Vip.DomainModel.Account.Account;
            if(entity != null)
            {
                // If no property matches a described case, the text is empty and nothing is saved,
                // so an insert never produces a bare prefix with no details.
                string changes = CreateInsertLog(a_event.State, a_event.Persister.PropertyNames);
                if (!String.IsNullOrEmpty(changes))
                {
                    // The fixed prefix is placed before the concatenated per-property fragments,
                    // which were each formatted with a trailing NewLine argument.
                    string msg = "Nowe konto. " + changes;
                    LogHistoryItem(entity, msg);
                }
            }   
        }

        /// <summary>
        /// Runs before the update is written and builds the diff from the session's OldState
        /// against the new State. The entry is saved within this same call.
        /// </summary>
        public bool OnPreUpdate(PreUpdateEvent a_event)
        {
            Vip.DomainModel.Account.Account entity = a_event.Entity as Vip.DomainModel.Account.Account;
            if (entity != null)
            {
                string changes = CreateUpdateLog(a_event.OldState, a_event.State, a_event.Persister.PropertyNames);
                if (!String.IsNullOrEmpty(changes))
                {
                    string msg = "Modyfikacja danych konta. " + changes;
                    LogHistoryItem(entity, msg);
                }
            }
            // Returning false lets the update proceed; true would veto it.
            return false;
        }

        /// <summary>
        /// Does no asynchronous work. A cancellation that is already requested yields a cancelled
        /// task without touching the event, and an exception from OnPreUpdate is returned as a
        /// faulted task instead of being thrown to the caller.
        /// </summary>
        public Task<bool> OnPreUpdateAsync(PreUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            if (a_cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<bool>(a_cancellationToken);
            try
            {
                return Task.FromResult(OnPreUpdate(a_event));
            }
            catch (Exception ex)
            {
                return Task.FromException<bool>(ex);
            }
        }

        /// <summary>
        /// Mirrors OnPreUpdateAsync: the same cancellation check comes first, then synchronous
        /// work, with exceptions captured in the returned task.
        /// </summary>
        public Task OnPostInsertAsync(PostInsertEvent a_event, CancellationToken a_cancellationToken)
        {
            if (a_cancellationToken.IsCancellationRequested)
                return Task.FromCanceled(a_cancellationToken);
            try
            {
                OnPostInsert(a_event);
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        /// <summary>
        /// Uses the index over a_state to read a_properties as well, so both arrays must have the
        /// same length. The result is the plain concatenation of the fragments.
        /// </summary>
        private static string CreateInsertLog(object[] a_state, string[] a_properties)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < a_state.Length; i++)
            {
                sb.Append(GetInsertDescription(a_properties[i], a_state[i]));
            }

            return sb.ToString();
        }

        private static string CreateUpdateLog(object[] a_oldState, object[] a_state, string[] a_properties)
        {
            var sb = new StringBuilder();
            // Old and new state arrays are indexed in parallel with the persister's property
            // names.
            for (int i = 0; i < a_oldState.Length; i++)
            {
                sb.Append(GetChangeDescription(a_properties[i], a_oldState[i], a_state[i]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// a_account.ToString() is stored as the display text beside the account id, so the entry
        /// keeps a readable name of the account.
        /// </summary>
        private static void LogHistoryItem(IHistoryEntity a_account, string a_changes)
        {
            // The acting user id stays -1 inside a WCF operation or when no current user with
            // account info is available.
            int userId = -1;
            // A non-null OperationContext.Current means the call runs inside a WCF service
            // operation, where the web user lookup is skipped.
            if (OperationContext.Current == null && AuthorizationProviderFactory.CurrentUser != null)
            {
                var user = AuthorizationProviderFactory.CurrentUser as UserCollector.UserInfo;
                if (user != null && user.AccountInfo != null)
                {
                    userId = user.AccountInfo.Id;
                }
            }
            // The history service is resolved from the container at this point, on each save.
            HistoryService.SaveHistoryItem(userId, a_account.Id, a_account.ToString(), a_changes);
        }

        /// <summary>
        /// Maps an entity property name to its localized label. The twelve names handled here are
        /// exactly the plain-field cases in both describe methods, so the empty default is not
        /// reached from them.
        /// </summary>
        private static string GetPropertyDescription(string a_property)
        {
            switch (a_property)
            {
                case "Name":
                    return PolishResource.HistName;
                case "SystemName":
                    return PolishResource.HistSystemName;
                case "FirstName":
                    return PolishResource.HistFirstName;
                case "Surname":
                    return PolishResource.HistSurname;
                case "PrimaryId":
                    return PolishResource.HistPrimaryId;
                case "SecondaryId":
                    return PolishResource.HistSecondaryId;
                case "City":
                    return PolishResource.HistCity;
                case "ZipCode":
                    return PolishResource.HistZipCode;
                case "Street":
                    return PolishResource.HistStreet;
                case "StreetNo":
                    return PolishResource.HistStreetNo;
                case "Email":
                    return PolishResource.HistEmail;
                case "PhoneNumber":
                    return PolishResource.HistPhoneNumber;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Returns one formatted fragment per described property, or an empty string for anything
        /// else. For example, Email with a null value is formatted with its label and "(brak)".
        /// </summary>
        private static string GetInsertDescription(string a_property, object a_val)
        {
            switch (a_property)
            {
                case "Name":    
                case "City":
                case "SystemName":
                case "FirstName":
                case "PrimaryId":
                case "Surname":
                case "ZipCode":
                case "SecondaryId":
                case "PhoneNumber":
                case "Street":
                case "StreetNo":
                case "Email":
                    // Null values are shown as "(brak)". Properties not listed in this method add
                    // nothing to the log.
                    return String.Format(PolishResource.HistInsertDescription, GetPropertyDescription(a_property), a_val ?? "(brak)", NewLine);
                case "IsActive":
                    // Compares the value with true, so only a boxed true counts as active; null or
                    // false is logged as inactive.
                    if (true.CompareTo(a_val) == 0)
                        return String.Format(PolishResource.HistAccountActive, NewLine);
                    else
                        return String.Format(PolishResource.HistAccountInactive, NewLine);

                // A null or non-ContactPerson value yields no text. Inner properties whose names
                // match the cases above are described like top-level fields, and other inner
                // properties add nothing.
                case "ContactPerson":
                    ContactPerson cp = a_val as ContactPerson;
                    if (cp != null)
                    {
                        var sb = new StringBuilder();
                        // Nested properties are described one level down, by reflection, with the
                        // same rules as top-level fields.
                        var properties = (typeof(ContactPerson)).GetProperties();
                        for (int i = 0; i < properties.Length; i++)
                        {
                            PropertyInfo prop = properties[i];
                            sb.Append(GetInsertDescription(prop.Name, prop.GetValue(cp, null)));

                        }
                        return sb.ToString();
                    }
                    return String.Empty;

                case "Address":
                    Address addr = a_val as Address;
                    if (addr != null)
                    {
                        var sb = new StringBuilder();
                        // As with ContactPerson, only Address properties whose names match the
                        // listed cases contribute text. A null address contributes nothing.
                        var properties = (typeof(Address)).GetProperties();
                        for (int i = 0; i < properties.Length; i++)
                        {
                            PropertyInfo prop = properties[i];
                            sb.Append(GetInsertDescription(prop.Name, prop.GetValue(addr, null)));

                        }
                        return sb.ToString();
                    }
                    return String.Empty;

                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Compares string forms, so a null old value and an empty new value both become "" and
        /// give no entry. Old "Kowalski" against new "Kowalska" differ, so the pair is described.
        /// </summary>
        private static string GetChangeDescription(string a_property, object a_old, object a_val)
        {
            var oldValue = a_old != null ? a_old.ToString() : String.Empty;
            var valValue = a_val != null ? a_val.ToString() : String.Empty;

            // Plain fields are logged only when their string forms differ. Address and
            // ContactPerson always go through the switch so their inner fields can be compared one
            // by one.
            if(oldValue != valValue || a_old is Address || a_old is ContactPerson)
            switch (a_property)
            {
                case "Name":    
                case "City":
                case "SystemName":
                case "FirstName":
                case "PrimaryId":
                case "Surname":
                case "ZipCode":
                case "SecondaryId":
                case "PhoneNumber":
                case "Street":
                case "StreetNo":
                case "Email":
                    // Formats the raw objects rather than the compared strings. A null shows as
                    // "(brak)", while an empty string shows as empty text.
                    return String.Format(PolishResource.HistChangesDescription, GetPropertyDescription(a_property), a_old ?? "(brak)", a_val ?? "(brak)", NewLine);
                case "IsActive":

                    // This case is reached only when the string forms differ. A change to boxed
                    // true logs activation, and any other new value (false or null) logs
                    // deactivation.
                    if (true.CompareTo(a_val) == 0)
                        return String.Format(PolishResource.HistAccountActivate, NewLine);
                    else
                        return String.Format(PolishResource.HistAccountDeactivate, NewLine);

                case "ContactPerson":
                    ContactPerson cpOld = a_old as ContactPerson;
                    ContactPerson cpNew = a_val as ContactPerson;
                    // If either side is null, a contact person that was added or removed produces
                    // no entry.
                    if (cpOld != null && cpNew != null)
                    {
                        var sb = new StringBuilder();
                        var properties = (typeof(ContactPerson)).GetProperties();
                        for (int i = 0; i < properties.Length; i++)
                        {
                            PropertyInfo prop = properties[i];
                            // Each inner pair goes through the same string comparison, so
                            // unchanged inner fields add nothing and only the inner fields that
                            // changed appear.
                            sb.Append(GetChangeDescription(prop.Name, prop.GetValue(cpOld, null), prop.GetValue(cpNew, null)));

                        }
                        return sb.ToString();
                    }
                    return String.Empty;

                case "Address":
                    Address addrOld = a_old as Address;
                    Address addrNew = a_val as Address;
                    // If either side is null, an address that was added or removed produces no
                    // entry.
                    if (addrOld != null && addrNew != null)
                    {
                        var sb = new StringBuilder();
                        var properties = (typeof(Address)).GetProperties();
                        for (int i = 0; i < properties.Length; i++)
                        {
                            PropertyInfo prop = properties[i];
                            // The recursion works the same way for Address: each changed inner
                            // field whose name is one of the listed plain fields produces its own
                            // fragment.
                            sb.Append(GetChangeDescription(prop.Name, prop.GetValue(addrOld, null), prop.GetValue(addrNew, null)));

                        }
                        return sb.ToString();
                    }
                    return String.Empty;

                default:
                    return String.Empty;
            }
            // The if has no braces, so the switch is its only body. This return is reached when a
            // plain value's string form did not change.
            return String.Empty;

        }
    }
}
