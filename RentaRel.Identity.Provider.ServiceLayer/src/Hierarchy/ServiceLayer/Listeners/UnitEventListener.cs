/*
 * Records an audit history entry whenever a Unit entity is inserted, updated or deleted through
 * NHibernate, with the text built from the entity's property state. NHibernate calls the listener
 * methods. Each one ignores entities that are not a Unit and builds a message from the state
 * arrays. For an insert that is one line per known property; for an update it is one line per
 * changed property, and Address properties are expanded by reflection. LogHistoryItem then works
 * out the acting user id and passes the message to the history service.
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
  using System.Threading.Tasks;
  using System.Threading;

  public class UnitEventListener : IPreUpdateEventListener, IPostInsertEventListener, IPostDeleteEventListener
  {
    /// <summary>
    /// Resolved from the object builder each time it is read, so no service instance is held by the
    /// listener.
    /// </summary>
    private static IHistoryService HistoryService
    {
      get
      {
        return RentaRel.Framework.ObjectBuilder.GetInstance<IHistoryService>();
      }
    }

    /// <summary>
    /// Maps entity property names to localized labels for the messages; every name in the first
    /// case group of both describers, plus UnitType, must be a key here or the lookup throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> m_propertyToDescriptionMapping = new Dictionary<string, string>();

    public UnitEventListener()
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
    /// State and property names come from the persister and line up by index. Because
    /// CreateInsertLog always starts with a fixed header sentence, the message is never empty, so
    /// every inserted Unit is logged.
    /// </summary>
    public void OnPostInsert(PostInsertEvent a_event)
    {
      var unit = a_event.Entity as DomainModel.Unit;
      if (unit != null)
      {
        string message = this.CreateInsertLog(a_event.State, a_event.Persister.PropertyNames);
        if (!string.IsNullOrEmpty(message))
        {
          LogHistoryItem(unit, message);
        }
      }
    }

    public bool OnPreUpdate(PreUpdateEvent a_event)
    {
      var unit = a_event.Entity as DomainModel.Unit;
      if (unit != null)
      {
        // OldState holds the values loaded from the database and State holds the values about to
        // be written; only differing properties add text, so an update that changes nothing is not
        // logged.
        string message = this.CreateUpdateLog(a_event.OldState, a_event.State, a_event.Persister.PropertyNames);
        if (!string.IsNullOrEmpty(message))
        {
          LogHistoryItem(unit, message);
        }
      }

      // In NHibernate, returning true from a pre-update listener vetoes the update; false lets it
      // proceed after logging.
      return false;
    }

    public void OnPostDelete(PostDeleteEvent a_event)
    {
      var unit = a_event.Entity as DomainModel.Unit;
      if (unit == null)
      {
        return;
      }

      // A deletion records only this fixed sentence; no property values are described.
      LogHistoryItem(unit, "Usunięcie jednostki.");
    }

    /// <summary>
    /// The async variants report cancellation only if it was requested before the call; otherwise
    /// they run the synchronous handler on the calling thread and return a completed task.
    /// </summary>
    public Task<bool> OnPreUpdateAsync(PreUpdateEvent a_event, CancellationToken a_cancellationToken)
    {
      if (a_cancellationToken.IsCancellationRequested)
      {
        return Task.FromCanceled<bool>(a_cancellationToken);
      }

      return Task.FromResult(OnPreUpdate(a_event));
    }

    public Task OnPostInsertAsync(PostInsertEvent a_event, CancellationToken a_cancellationToken)
    {
      if (a_cancellationToken.IsCancellationRequested)
      {
        return Task.FromCanceled(a_cancellationToken);
      }

      OnPostInsert(a_event);
      return Task.CompletedTask;
    }

    public Task OnPostDeleteAsync(PostDeleteEvent a_event, CancellationToken a_cancellationToken)
    {
      if (a_cancellationToken.IsCancellationRequested)
      {
        return Task.FromCanceled(a_cancellationToken);
      }

      OnPostDelete(a_event);
      return Task.CompletedTask;
    }

    /// <summary>
    /// Walks the state and name arrays in parallel; a_properties must be at least as long as
    /// a_state.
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
    /// Concatenates per-property change lines; properties that did not change, or that are not
    /// handled, contribute empty strings.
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

    private static void LogHistoryItem(IHistoryEntity a_account, string a_changes)
    {
      // Minus one stays as the user id whenever a WCF OperationContext exists, or when the current
      // user is missing, is not a UserInfo, or has no AccountInfo.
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

      // The entity's Id and its ToString text identify the changed object in the history record.
      HistoryService.SaveHistoryItem(userId, a_account.Id, a_account.ToString(), a_changes);
    }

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
        // The format string receives the property label, the raw value and a line break, so a null
        // value formats as empty text.
        case "StreetNo": return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.HistInsertDescription, m_propertyToDescriptionMapping[a_property], a_val, Environment.NewLine);
        // bool.CompareTo(object) returns 0 only when the value is boxed true; a boxed false or a
        // null gives a nonzero result and selects the inactive text, while a non-bool value would
        // throw ArgumentException.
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
        // A referenced UnitType is described by its Symbol rather than by its ToString text; a
        // null reference adds nothing.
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
            // Every public property of Address is fed back through this same switch by name, so
            // only Address properties whose names match a case, such as City or Street, produce
            // text and the rest yield empty strings.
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

    private string GetChangeDescription(string a_property, object a_old, object a_val)
    {
      // Values are compared by their string form, so for example Name "A" to "B" differs and
      // yields a change line, while equal texts are skipped.
      var old = a_old == null ? string.Empty : a_old.ToString();
      var val = a_val == null ? string.Empty : a_val.ToString();
      var oldAddress = a_old as DomainModel.Address;
      var oldUnitType = a_old as DomainModel.UnitType;

      // An Address or UnitType old value always enters the switch even if its ToString text is
      // unchanged, because those cases compare their inner fields instead.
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
          // For example Active false to true: the texts "False" and "True" differ, CompareTo
          // returns 0 and the activate text is returned; true to false gives the deactivate text.
          case "Active": bool active = true;
            if (active.CompareTo(a_val) == 0)
            {
              return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitActivate, Environment.NewLine);
            }
            else
            {
              return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitDeactivate, Environment.NewLine);
            }
          // Only a change to true produces text; a change to false reaches the break and returns
          // an empty string.
          case "Published": bool published = true;
            if (published.CompareTo(a_val) == 0)
            {
              return string.Format(RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources.PolishResources.UnitPublish, Environment.NewLine);
            }
            break;
          case "UnitType": var unitTypeNew = a_val as DomainModel.UnitType;
            if (oldUnitType != null && unitTypeNew != null)
            {
              // Symbols are compared, so an equal Symbol on a different UnitType instance produces
              // no line; the Equals call needs the old Symbol to be non-null.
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
                // Each Address property's old and new values are compared separately, so only the
                // address fields that changed are listed.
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
