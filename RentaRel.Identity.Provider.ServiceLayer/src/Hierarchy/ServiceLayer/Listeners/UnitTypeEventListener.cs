/*
 * Records an audit history entry when a UnitType entity is inserted through NHibernate, describing
 * its property values in localized text. OnPostInsert, or its async wrapper, ignores other entity
 * types and builds a message with CreateInsertLog. That method passes each property name and value
 * through GetInsertDescription. LogHistoryItem then resolves the acting user and writes a
 * HistoryItem straight into the current data context within the ongoing transaction, then raises a
 * success domain event.
 */
namespace Hierarchy.ServiceLayer.Listeners
{
  using History;
  using History.ServiceLayer.Interface;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.ServiceModel;
  using System.Text;
  using System.Reflection;
  using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
  using NHibernate.Event;
  using RentaRel.Framework.Data.Entities;
  using RentaRel.Framework.Data.Entities.NHibernate5;
  using RentaRel.Framework.Data;
  using System.Threading.Tasks;
  using System.Threading;
  using History.DomainModel;
  using Hierarchy.DomainModel;

  public class UnitTypeEventListener : IPostInsertEventListener
  {
    /// <summary>
    /// Property names mapped to localized labels; any name in the first case group of either
    /// describer, and UnitType, must be present or the lookup throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> m_propertyToDescriptionMapping = new Dictionary<string, string>();

    public UnitTypeEventListener()
    {
      m_propertyToDescriptionMapping.Add("Description", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.Description);
      m_propertyToDescriptionMapping.Add("Name", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.Name);
      m_propertyToDescriptionMapping.Add("PrimaryId", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.PrimaryId);
      m_propertyToDescriptionMapping.Add("SecondaryId", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.SecondaryId);
      m_propertyToDescriptionMapping.Add("UnitType", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitType);
      m_propertyToDescriptionMapping.Add("City", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.City);
      m_propertyToDescriptionMapping.Add("ZipCode", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.ZipCode);
      m_propertyToDescriptionMapping.Add("Street", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.Street);
      m_propertyToDescriptionMapping.Add("StreetNo", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.StreetNo);
      m_propertyToDescriptionMapping.Add("MasterUnitAfterMerge", RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitToMerge);
    }

    /// <summary>
    /// The message always starts with a header sentence, so it is never empty and every inserted
    /// UnitType is logged.
    /// </summary>
    public void OnPostInsert(PostInsertEvent a_event)
    {
      var unitType = a_event.Entity as DomainModel.UnitType;
      if (unitType != null)
      {
        string message = this.CreateInsertLog(a_event.State, a_event.Persister.PropertyNames);
        if (!string.IsNullOrEmpty(message))
        {
          LogHistoryItem(unitType, message);
        }
      }
    }

    /// <summary>
    /// Cancellation is checked once before the work; after that the synchronous handler runs to
    /// completion on the calling thread.
    /// </summary>
    public Task OnPostInsertAsync(PostInsertEvent a_event, CancellationToken a_cancellationToken)
    {
      if (a_cancellationToken.IsCancellationRequested)
      {
        return Task.FromCanceled(a_cancellationToken);
      }

      OnPostInsert(a_event);
      return Task.CompletedTask;
    }

    /// <summary>
    /// Properties are paired with values by index, so a_properties must be at least as long as
    /// a_state; unhandled names add empty text.
    /// </summary>
    private string CreateInsertLog(object[] a_state, string[] a_properties)
    {
      var result = new StringBuilder();

      result.Append("Dodano nową jednostkę.");
      for (int i = 0; i < a_state.Length; i++)
      {
        result.Append(this.GetInsertDescription(a_properties[i], a_state[i]));
      }

      return result.ToString();
    }

    /// <summary>
    /// Builds one line per property whose value differs between the two state arrays, indexed in
    /// parallel.
    /// </summary>
    private string CreateUpdateLog(object[] a_oldState, object[] a_state, string[] a_properties)
    {
      var result = new StringBuilder();

      for (int i = 0; i < a_oldState.Length; i++)
      {
        result.Append(this.GetChangeDescription(a_properties[i], a_oldState[i], a_state[i]));
      }

      return result.ToString();
    }

    /// <summary>
    /// The user id stays minus one inside a WCF operation context or when no UserInfo with
    /// AccountInfo is available.
    /// </summary>
    private static void LogHistoryItem(UnitType a_account, string a_changes)
    {
      int userId = -1;

      //if its from background port - get user
      if (OperationContext.Current == null && RentaRel.Framework.AuthorizationProviders.AuthorizationProviderFactory.CurrentUser != null)
      {
        var user = RentaRel.Framework.AuthorizationProviders.AuthorizationProviderFactory.CurrentUser as RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.UserInfo;
        if (user != null && user.AccountInfo != null)
        {
          userId = user.AccountInfo.Id;
        }
      }

      // ContinueTransaction joins the data context's current transaction, so the history row is
      // written along with the entity insert that triggered it.
      using (DataContext.Current().ContinueTransaction())
      {
        HistoryItem newHistoryItem = new HistoryItem();
        // The creation time is stamped in UTC.
        newHistoryItem.SetCreatorInfo(userId, DateTime.UtcNow);

        // Zero is passed as the object identifier, and the UnitType's ToString text identifies the
        // object.
        newHistoryItem.SetObjectInfo(0, a_account.ToString(), a_changes);

        DataContext.Current().Insert(newHistoryItem);

        // Raised only after the insert call returns, inside the transaction scope.
        DomainModel.DomainEvents.ActionSuccess.Raise();
      }
    }

    /// <summary>
    /// Returns one formatted line per handled property; null or unexpected values in the UnitType
    /// and Address cases yield empty strings.
    /// </summary>
    private string GetInsertDescription(string a_property, object a_val)
    {
      switch (a_property)
      {
        case "Description":
        case "SecondaryId":
        case "Name":
        case "City":
        case "PrimaryId":
        case "ZipCode":
        case "Street":
        case "MasterUnitAfterMerge":
        case "StreetNo": return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.HistInsertDescription, m_propertyToDescriptionMapping[a_property], a_val, Environment.NewLine);
        // bool.CompareTo(object) returns 0 only for a boxed true, so false or null selects the
        // inactive text, while a non-bool value would throw ArgumentException.
        case "Active": bool active = true;
          if (active.CompareTo(a_val) == 0)
          {
            return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitActive, Environment.NewLine);
          }
          else
          {
            return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitInactive, Environment.NewLine);
          }
        case "Published": bool published = true;
          if (published.CompareTo(a_val) == 0)
          {
            return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitPublished, Environment.NewLine);
          }
          else
          {
            return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitNotPublished, Environment.NewLine);
          }
        // A nested UnitType value is shown by its Symbol.
        case "UnitType": var unitType = a_val as DomainModel.UnitType;
          if (unitType != null)
          {
            return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.HistInsertDescription, m_propertyToDescriptionMapping[a_property], unitType.Symbol, Environment.NewLine);
          }
          else
          {
            return string.Empty;
          }
        case "Address":
          var address = a_val as DomainModel.Address;
          if (address != null)
          {
            var result = new StringBuilder();
            // Reflection feeds every public Address property back through this switch by name;
            // only names with a matching case add text.
            var props = typeof(DomainModel.Address).GetProperties();

            for (var i = 0; i < props.Length; i++)
            {
              var prop = props[i];
              result.Append(this.GetInsertDescription(prop.Name, prop.GetValue(address, null)));
            }

            return result.ToString();
          }
          else
          {
            return string.Empty;
          }
        default: return string.Empty;
      }
    }

    /// <summary>
    /// Compares old and new values by their ToString text, for example Street "X" to "Y" gives a
    /// change line with the label, old and new value.
    /// </summary>
    private string GetChangeDescription(string a_property, object a_old, object a_val)
    {
      var old = a_old == null ? string.Empty : a_old.ToString();
      var val = a_val == null ? string.Empty : a_val.ToString();
      var oldAddress = a_old as DomainModel.Address;
      var oldUnitType = a_old as DomainModel.UnitType;

      // Address and UnitType old values always enter the switch, because their own cases compare
      // inner fields rather than the text form.
      if (old != val || oldAddress != null || oldUnitType != null)
      {
        switch (a_property)
        {
          case "Description":
          case "SecondaryId":
          case "Name":
          case "City":
          case "PrimaryId":
          case "ZipCode":
          case "Street":
          case "MasterUnitAfterMerge":
          case "StreetNo": return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.HistChangesDescription,
                                                                m_propertyToDescriptionMapping[a_property],
                                                                a_old, a_val, Environment.NewLine);
          case "Active": bool active = true;
            if (active.CompareTo(a_val) == 0)
            {
              return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitActivate, Environment.NewLine);
            }
            else
            {
              return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitDeactivate, Environment.NewLine);
            }
          // Only a switch to true is described; any other new value breaks out and returns empty
          // text.
          case "Published": bool published = true;
            if (published.CompareTo(a_val) == 0)
            {
              return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitPublish, Environment.NewLine);
            }
            break;
          case "UnitType": var unitTypeNew = a_val as DomainModel.UnitType;
            if (oldUnitType != null && unitTypeNew != null)
            {
              // An unchanged Symbol produces no line even when the referenced object differs.
              if(!oldUnitType.Symbol.Equals(unitTypeNew.Symbol))
                return string.Format(
                RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.HistChangesDescription,
                m_propertyToDescriptionMapping[a_property],
                oldUnitType.Symbol, unitTypeNew.Symbol, Environment.NewLine);
            }
            break;
          case "Address":
            var addressNew = a_val as DomainModel.Address;
            if (oldAddress != null && addressNew != null)
            {
              var result = new StringBuilder();
              var props = typeof(DomainModel.Address).GetProperties();

              for (var i = 0; i < props.Length; i++)
              {
                var prop = props[i];
                // Each Address field's old and new value is compared on its own, so only changed
                // fields appear.
                result.Append(this.GetChangeDescription(prop.Name, prop.GetValue(oldAddress, null), prop.GetValue(addressNew, null)));
              }

              return result.ToString();
            }
            break;
          default: return string.Empty;
        }
      }

      return string.Empty;
    }
  }
}
