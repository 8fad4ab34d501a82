/*
 * Records a history entry whenever NHibernate reports an update of an AttributeItem. OnPostUpdate
 * ignores other entities and asks CreateUpdateLog for a description of the "Data" property. The
 * description pairs the old value from the event's old state with the item's current value.
 * LogHistoryItem then stores that text through an IHistoryService resolved from ObjectBuilder,
 * tagged with the current user's account id or -1. OnPostUpdateAsync runs the same synchronous
 * path unless cancellation was requested first.
 */
namespace Attribute.ServiceLayer.Listeners
{
    using System.Threading;
    using System.Threading.Tasks;
    using Attribute.DomainModel;
    using History;
    using History.ServiceLayer.Interface;
    using NHibernate.Event;
    using RentaRel.Framework;
    using RentaRel.Framework.AuthorizationProviders;
    using RentaRel.Framework.AuthorizationProviders.VipImpl.Web;
    using UserCollector = RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

    /// <summary>
    /// Listener dla atrybutów.
    /// </summary>
    public class AttributeEventListener : IPostUpdateEventListener
    {
        /// <summary>
        /// Tworzy nową instancję obiektu <see cref="AttributeEventListener"/>.
        /// </summary>
        public AttributeEventListener()
        {
        }

        /// <summary>
        /// Wykonuje akcję po aktualizacji atrybutu.
        /// </summary>
        /// <param name="a_event">Zdarzenie pouygnięcia listenera.</param>
        public void OnPostUpdate(PostUpdateEvent a_event)
        {
            // NHibernate calls a post-update listener for every updated entity, so the cast
            // filters out everything that is not an AttributeItem.
            var attributeItem = a_event.Entity as AttributeItem;

            if (attributeItem == null)
            {
                return;
            }

            // OldState and PropertyNames are parallel arrays indexed by property position. An
            // empty result means no "Data" property was found and nothing is logged.
            var changesList = this.CreateUpdateLog(attributeItem, a_event.OldState, a_event.Persister.PropertyNames);
            if (!string.IsNullOrEmpty(changesList))
            {
                this.LogHistoryItem(attributeItem, changesList);
            }
        }

        /// <summary>
        /// Wykonuje akcję asynchronicznie po aktualizacji atrybutu.
        /// </summary>
        /// <param name="a_event">Zdarzenie pouygnięcia listenera.</param>
        /// <param name="a_cancellationToken">Zdarzenie anulowania.</param>
        /// <returns>Task.</returns>
        public Task OnPostUpdateAsync(PostUpdateEvent a_event, CancellationToken a_cancellationToken)
        {
            // Cancellation is checked only before the work starts. Once OnPostUpdate runs, it
            // finishes synchronously and a completed task is returned.
            if (a_cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(a_cancellationToken);
            }

            this.OnPostUpdate(a_event);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Tworzy niestandardowy opis zdarzenia insert.
        /// </summary>
        /// <param name="a_item">Zmieniany atrybut.</param>
        /// <param name="a_oldState">Stary stan obiektu.</param>
        /// <param name="a_propertyNames">Zmiany właściwości.</param>
        /// <returns>Opis zmian obiektu.</returns>
        private string CreateUpdateLog(AttributeItem a_item, object[] a_oldState, string[] a_propertyNames)
        {
            // The loop returns at the first "Data" property. Old and new values are never
            // compared, so any update of an item that has this property produces a log entry.
            for (int i = 0; i < a_oldState.Length; i++)
            {
                if (a_propertyNames[i] != "Data")
                {
                    continue;
                }

                AttributeData oldData = a_oldState[i] as AttributeData;

                // A null extracted value is shown as the text "(brak)". For example, an old value
                // of null produces "Poprzednia wartość: (brak)".
                string oldValue = (a_item.Template.Type.ExtractValue(oldData) ?? "(brak)").ToString();

                // The {4} template name appears first in the text. {3} is the item's current
                // GetValue, and {2} is the old value computed above.
                return string.Format(
                            "Zmiana wartości atrybutu \"{4}\". Typ atrybutowanego obiektu: {0} (ID = {1}). Poprzednia wartość: {2}, aktualnie: {3}.",
                            a_item.Template.ObjectType.Description,
                            a_item.ObjectId,
                            oldValue,
                            a_item.GetValue,
                            a_item.Template.Name);
            }

            return string.Empty;
        }

        /// <summary>
        /// Tworzy log odnośnie zdarzenia.
        /// </summary>
        /// <param name="a_attributeItem">Obiekt wprowadzający modyfikację.</param>
        /// <param name="a_changes">Log z obiektów.</param>
        private void LogHistoryItem(IHistoryEntity a_attributeItem, string a_changes)
        {
            ObjectBuilder.GetInstance<IHistoryService>().SaveHistoryItem(GetCreatorId(), a_attributeItem.Id, a_attributeItem.ToString(), a_changes);
        }

        private static int GetCreatorId()
        {
            // The value stays -1 when the current user is not a UserCollector.UserInfo or has no
            // AccountInfo.
            int creatorId = -1;
            UserCollector.UserInfo userInfo = AuthorizationProviderFactory.CurrentUser as UserCollector.UserInfo;
            if (userInfo != null && userInfo.AccountInfo != null)
            {
                creatorId = userInfo.AccountInfo.Id;
            }

            return creatorId;
        }
    }
}
