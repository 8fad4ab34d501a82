/*
 * Exposes unit type operations, each public one except the version-feed members guarded by role
 * demands. Lookups go through the repository. Create, update, remove and publish each run inside a
 * data context transaction. Symbol uniqueness checks return localized messages. Single-entity
 * reads, deletes and version imports use DataContext.Current() directly, while the repository
 * handles filtered queries and stores new entities. The History region works both ways:
 * ProcessVersion receives a serialized UnitTypeDT and SaveVersion inserts or overwrites the
 * matching entity, while GetModifiedObjects turns entities changed since a date into syndication
 * items.
 */
namespace Hierarchy.ServiceLayer
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Security.Permissions;

  using Hierarchy.DomainModel;
  using RentaRel.Framework.Data;
  using RentaRel.Framework.Data.Entities;

  using Resources = RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources;

  /// <summary>
  /// Implementing IVersionProvider alongside the service interface lets the same instance serve
  /// ordinary callers and the feed consumer that replays versions.
  /// </summary>
  public class UnitTypeServicesImpl : BaseServiceLayer, IUnitTypeServices, History.ServiceLayer.Versions.IVersionProvider
  {
    private readonly IUnitTypeRepository m_repository;
    public UnitTypeServicesImpl(IUnitTypeRepository a_repository)
    {
      this.m_repository = a_repository;
    }

    /// <summary>
    /// Passes every filter straight to the repository and materializes the result with ToList;
    /// a_totalCount comes back as the repository reports it.
    /// </summary>
    private IEnumerable<UnitType> Find(object a_id, string a_name, string a_symbol, bool? a_published, int? a_start, int? a_record, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
    {
      return this.m_repository.FindByParameters(
        a_id, a_name, a_symbol, a_published, a_start, a_record, a_strSortBy, a_bAscending, out a_totalCount).ToList();
    }

    private IEnumerable<UnitType> FindAll(out int a_totalCount)
    {
      return this.m_repository.FindByParameters(out a_totalCount).ToList();
    }
    /// <summary>
    /// With two Demand attributes the role checks are combined as a union, so membership in either
    /// role is enough; the same pair guards every public operation except
    /// GetValidationStatusWithMessage, SaveVersion, GetModifiedObjects and ProcessVersion.
    /// </summary>
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public UnitTypeDT GetUnitTypeById(Guid a_id)
    {
      TraceInformation();
      UnitType unitType = DataContext.Current().GetById<UnitType>(a_id);
      // A missing id yields null rather than an exception.
      return (unitType == null)? null : new UnitTypeDT(unitType);
    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public IEnumerable<UnitType> GetAllUnitTypes(out int a_totalCount)
    {
      TraceInformation();
      return this.FindAll(out a_totalCount).ToList();
    }

    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public IEnumerable<UnitTypeDT> GetUnitTypesByParameters(
      string a_name,
      string a_symbol,
      bool? a_published,
      int? a_start,
      int? a_records,
      string a_strSortBy,
      bool? a_bAscending,
      out int a_totalCount)
    {
      TraceInformation();
      // Null is passed as the id, so only name, symbol, published flag, paging and sort take part;
      // each entity is wrapped in a UnitTypeDT.
      List<UnitTypeDT> result =
        this.Find(null, a_name, a_symbol, a_published, a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount)
            .Select(x => new UnitTypeDT(x))
            .ToList();
      if (a_totalCount == 0)
      {
        DomainEvents.ActionSuccess.Raise();
      }

      return result;
    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public UnitTypeDT CreateNewUnitType(string a_name, string a_symbol, string a_description)
    {
      TraceInformation();
      using (var tr = DataContext.Current().BeginTransaction())
      {
        // The id is always a fresh Guid, so a caller cannot choose it.
        UnitType unitType = new UnitType(Guid.NewGuid(), a_name, a_description, a_symbol);

        // On failed validation the method returns null before Commit, so the transaction is
        // disposed uncommitted and neither the entity nor a history entry is saved.
        if (unitType.Validate(false))
        {
          this.m_repository.Store(unitType);
          // The Insert history entry is written in the same transaction as the store, so both
          // commit together.
          VersionService.SaveModificationHistory(typeof(UnitType), unitType.Id, History.DomainModel.Operation.Insert);
          tr.Commit();
        }
        else
        {
          return null;
        }

        return new UnitTypeDT(unitType);
      }
    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public UnitTypeDT UpdateUnitType(Guid a_id, string a_name, string a_symbol, string a_description)
    {
      TraceInformation();
      using (var tr = DataContext.Current().BeginTransaction())
      {
        //Update
        UnitType unitType = DataContext.Current().GetById<UnitType>(a_id);

        // Short-circuits on a missing entity; a missing id or a rejected Update both return null
        // below without committing. The domain Update takes description before symbol, unlike this
        // method's parameter order.
        bool bResult = unitType != null && unitType.Update(a_name, a_description, a_symbol);

        if (bResult == false)
        {
          return null;
        }
        tr.Commit();
        return new UnitTypeDT(unitType);
      }
    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public bool RemoveUnitType(Guid a_id)
    {
      TraceInformation();
      using (var tr = DataContext.Current().BeginTransaction())
      {
        //Remove
        UnitType unitType = DataContext.Current().GetById<UnitType>(a_id);

        // Only an existing entity is deleted and reported as success; a missing id raises
        // RemoveError instead, and the transaction commits in both cases.
        if (unitType != null)
        {
          DataContext.Current().Delete(unitType);
          DomainEvents.ActionSuccess.Raise();
        }
        else
        {
          DomainEvents.RemoveError.Raise();
        }
        tr.Commit();
        return true;
      }
    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public bool IsValidRemoveUnitType(Guid a_id)
    {
      TraceInformation();
      UnitType unitType = DataContext.Current().GetById<UnitType>(a_id);

      // A missing unit type is refused without raising any event, while a published one raises
      // DeletePublishError before being refused.
      if (unitType == null) 
      {
        return false;
      }

      if (unitType.Published)
      {
        DomainEvents.DeletePublishError.Raise();
        return false;
      }

      return true;
    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public System.Data.DataTable GetDataTableUnitTypes(IEnumerable<UnitTypeDT> a_hierarchyUnitTypeCollection)
    {
      TraceInformation();
      // Converts only the DTOs passed in; no repository query is made.
      return DataTableConverter.DataTableConverter.ConvertToDataTable(a_hierarchyUnitTypeCollection);
    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public bool IsValidSymbol(Guid a_id, string a_name, string a_symbol)
    {
      // Keeps the verdict and drops the message.
      return GetValidationStatusWithMessage(a_id, a_name, a_symbol).Item1;
    }

    public Tuple<bool, string> GetValidationStatusWithMessage(Guid a_id, string a_name, string a_symbol)
    {
      TraceInformation();
      // Checks run in order (empty name, empty symbol, duplicate symbol) and the first failure
      // wins; passing all three returns the save-success message.
      if (string.IsNullOrEmpty(a_name))
      {
        return new Tuple<bool, string>(false, Resources.PolishResources.UnitTypeHasEmptyName);
      }
      if (string.IsNullOrEmpty(a_symbol))
      {
        return new Tuple<bool, string>(false, Resources.PolishResources.UnitTypeHasEmptySymbol);
      }
      int iTotalCount;
      // Filters by symbol alone, so name and paging play no part in the clash test.
      IEnumerable<UnitType> unitTypeCollection = this.Find(null, null, a_symbol, null, null, null, null, null, out iTotalCount);

      foreach (UnitType temp_Type in unitTypeCollection)
      {
        // Any returned unit type with a different id is a clash. Example: if "kg" belongs to unit
        // type A, validating A with "kg" passes because it only finds itself, while validating B
        // or a brand-new id with "kg" fails.
        if (temp_Type.Id != a_id)
        {
          return new Tuple<bool, string>(false, Resources.PolishResources.UnitTypeHasDuplicateSymbol);
        }
      }

      return new Tuple<bool, string>(true, Resources.PolishResources.UnitTypeSaveSuccess);

    }
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public void Publish(Guid a_id)
    {
      // The status and message from PublishWithMessage are discarded.
      PublishWithMessage(a_id);
    }

    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
    public Tuple<bool, string> PublishWithMessage(Guid a_id)
    {
      // Any exception from loading, publishing or committing is caught and turned into the
      // publish-error message instead of propagating.
      try
      {
        TraceInformation();
        using (var tr = DataContext.Current().BeginTransaction())
        {
          UnitType unitType = DataContext.Current().GetById<UnitType>(a_id);

          if (unitType != null)
          {
            unitType.Publish();
            tr.Commit();
          }
        }

        return new Tuple<bool, string>(true, Resources.PolishResources.UnitTypePublishSuccess);
      }
      catch (Exception)
      {
        return new Tuple<bool, string>(false, Resources.PolishResources.UnitTypePublishError);
      }
    }

    #region History

    public void SaveVersion(UnitTypeDT a_unitTypeDt, History.DomainModel.Operation a_operation)
    {
      // The DTO's id becomes the entity's id through ImportVersionData, so an empty Guid is
      // rejected up front.
      if (a_unitTypeDt.Id == Guid.Empty)
      {
        throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
      }

      // Only Insert and Update are replayed; any other operation returns without touching the
      // store.
      if (a_operation != History.DomainModel.Operation.Insert && a_operation != History.DomainModel.Operation.Update)
      {
        return;
      }

      using (var tr = DataContext.Current().ContinueTransaction())
      {
        bool bIsNew = false;
        // Upsert: an existing entity is changed in place and flushed with SubmitChanges, while an
        // absent one is created empty, filled, then inserted.
        UnitType unitType = DataContext.Current().GetById<UnitType>(a_unitTypeDt.Id);

        if (unitType == null)
        {
          unitType = new UnitType();
          bIsNew = true;
        }

        unitType = ImportVersionData(unitType, a_unitTypeDt);

        if (bIsNew)
        {
          DataContext.Current().Insert(unitType);
        }
        else
        {
          DataContext.Current().SubmitChanges();
        }

        tr.Commit();
      }
    }

    private static UnitType ImportVersionData(UnitType a_unitType, UnitTypeDT a_unitTypeDt)
    {
      // Copies the editable fields through the normal Update path, then forces the id and
      // published flag from the DTO so the local entity takes the source's identity and state.
      a_unitType.Update(a_unitTypeDt.Name, a_unitTypeDt.Description, a_unitTypeDt.Symbol);
      a_unitType.UpdateImportedConstData(a_unitTypeDt.Id, a_unitTypeDt.Published);
      return a_unitType;
    }

    public override IEnumerable<System.ServiceModel.Syndication.SyndicationItem> GetModifiedObjects(
      DateTime a_dateTime)
    {
      var feed = new List<System.ServiceModel.Syndication.SyndicationItem>();

      using (DataContext.Current().ContinueTransaction())
      {
        // Version records since a_dateTime are reduced to a map from entity id to operation; only
        // those entities are loaded, and each feed item carries the operation recorded for its id.
        Dictionary<object, History.DomainModel.Operation> modifiedIds =
          GetModifiedIds(VersionService.GetModifiedObjects<Hierarchy.DomainModel.Versions.UnitTypeVersion>(a_dateTime));

        foreach (var unitTypeDt in DataContext.Current().GetByIds<UnitType>(modifiedIds.Keys).Select(a_unitType => new UnitTypeDT(a_unitType)))
        {
          var item = GetSyndicationItem(modifiedIds[unitTypeDt.Id], typeof (UnitType), unitTypeDt);

          feed.Add(item);
        }

        return feed;
      }
    }

    public IEnumerable<System.ServiceModel.Syndication.SyndicationItem> ProcessVersion(
      System.ServiceModel.Syndication.XmlSyndicationContent a_content,
      History.DomainModel.Operation a_operation)
    {
      var result = new List<System.ServiceModel.Syndication.SyndicationItem>();

      // The XML content is read as a UnitTypeDT and saved with the given operation; nothing is
      // ever added to result, so the returned list is always empty.
      UnitTypeDT unitTypeDt = a_content.ReadContent<UnitTypeDT>();

      SaveVersion(unitTypeDt, a_operation);

      return result;
    }

    #endregion
  }
}
