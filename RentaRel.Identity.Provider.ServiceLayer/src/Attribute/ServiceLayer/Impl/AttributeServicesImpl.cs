/*
 * Reads attribute templates together with the values stored for one object, writes and validates
 * those values, keeps one serialized layout per object type, and exchanges attribute changes as
 * syndication items. Each role-guarded public method and its _WCF twin forward to the same private
 * _INT method, which does the repository and DataContext work, so both entry points behave the
 * same. Writes run inside DataContext.Current().ContinueTransaction() and call Commit only at the
 * end of a successful path. Update and validation return a dictionary of template name to the
 * first domain event raised for it, where an empty dictionary means success. The IVersionProvider
 * part publishes items and templates changed since a date and imports them again, saving a
 * template before the item that depends on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.ServiceModel;
using System.ServiceModel.Syndication;
using System.Xml;
using Attribute.DomainModel;
using Attribute.DomainModel.Events;
using Attribute.DomainModel.IRepositories;
using Attribute.DomainModel.Versions;
using Attribute.ServiceLayer.DataTransfer;
using Attribute.ServiceLayer.Interfaces;
using Attribute.ServiceLayer.Utils;
using Attribute.ServiceLayer.Utils.Designer;
using DomainModelEvents;
using History.DomainModel;
using History.ServiceLayer.Versions;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Attribute.ServiceLayer.Impl
{
  public class AttributeServicesImpl : BaseAttributeService, IAttributeServices, IVersionProvider
  {
    #region Constructor

    /// <summary>
    /// Only stores the four repositories; every public operation reaches them through the private
    /// _INT methods.
    /// </summary>
    public AttributeServicesImpl(IAttributeRepository a_attributeRep,IAttributeTemplateRepository a_templateRep,IAttributesLayoutRepository a_layoutRep,IAttributeConfigurationRepository a_configurationRep)
    {
      m_attributeRep = a_attributeRep;
      m_templateRep = a_templateRep;
      m_layoutRep = a_layoutRep;
      m_configurationRep= a_configurationRep;
    }

    #endregion
    #region Implementation of IAttributeServices

    /// <summary>
    /// Odczytanie listy szablonów
    /// </summary> 
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
    public IList<AttributeTemplateDT> GetAttributes(Guid a_objectType, string a_objectId, bool? a_visible, string a_name)
    {
      // PrincipalPermission makes the runtime check that the current principal has the
      // VIP_ATTR_EDT role before this body runs, and throws a SecurityException if it does not.
      return GetAttributes_INT(a_objectType, a_objectId, a_visible, a_name);
    }

    /// <summary>
    /// Odczytanie listy atrybutów na podstawie nazwy szablonu
    /// </summary> 
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
    public IEnumerable<AttributeItemDT> GetAttributesItemByAttributeName(Guid a_objectType,string a_objectId, string a_name, object a_value)
    {
      // a_value is passed to the repository as an extra filter next to object type, object id and
      // template name.
      return GetAttributesItemByAttributeName_INT( a_objectType,a_objectId,  a_name, a_value);
    }

    /// <summary>
    /// Aktualizacja atrybutów
    /// </summary>      
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
    public Dictionary<string, DomainEvent> UpdateAttributesItem(Guid a_objectType,string a_objectId,IDictionary<string, string> a_templateValue)
    {
      // The result is not an exception channel: an empty dictionary means every value was accepted
      // and committed, and a non-empty one means nothing was committed.
      return UpdateAttributesItem_INT(a_objectType, a_objectId,a_templateValue);
    }

    /// <summary>
    /// Walidacja atrybutów
    /// </summary>      
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
    public Dictionary<string, DomainEvent> ValidationAttributesItem(Guid a_objectType,IDictionary<string, string> a_templateValue)
    {
      // Checks values against the templates of a_objectType without an object id, so nothing is
      // read from or written to stored items.
      return ValidationAttributesItem_INT(a_objectType,a_templateValue);
    }

    /// <summary>
    /// Odczytanie layoutu
    /// </summary>
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
    public AttributesLayout GetAttributesLayout(Guid a_objectType)
    {
      // Returns the stored layout entity as it is, not the deserialized Layout that
      // UpdateAttributesLayout takes.
      return GetAttributesLayout_INT(a_objectType);
    }

    /// <summary>
    /// Aktualizacja Layout
    /// </summary>
    [PrincipalPermission(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
    public void UpdateAttributesLayout(Guid a_objectType,Layout layout)
    {
      // The layout is stored as a serialized string, so the caller's Layout object is not kept.
      UpdateAttributesLayout_INT(a_objectType, layout);
    }



    #endregion

    #region Implementation of IAttributeServices_WCF

    /// <summary>
    /// The _WCF methods carry no PrincipalPermission attribute and call the same _INT bodies as the
    /// role-guarded methods above.
    /// </summary>
    public IList<AttributeTemplateDT> GetAttributes_WCF(Guid a_objectType, string a_objectId, bool? a_visible, string a_name)
    {
      return GetAttributes_INT(a_objectType, a_objectId, a_visible, a_name);
    }

    public IEnumerable<AttributeItemDT> GetAttributesItemByAttributeName_WCF(Guid a_objectType, string a_objectId, string a_name, object a_value)
    {
      return GetAttributesItemByAttributeName_INT( a_objectType,a_objectId, a_name, a_value);
    }

    public Dictionary<string, DomainEvent> UpdateAttributesItem_WCF(Guid a_objectType, string a_objectId, IDictionary<string, string> a_templateValue)
    {
      return UpdateAttributesItem_INT(a_objectType,a_objectId,a_templateValue);
    }

    public Dictionary<string, DomainEvent> ValidationAttributesItem_WCF(Guid a_objectType, IDictionary<string, string> a_templateValue)
    {
      return ValidationAttributesItem_INT(a_objectType, a_templateValue);
    }

    public AttributesLayout GetAttributesLayout_WCF(Guid a_objectType)
    {
      return GetAttributesLayout_INT(a_objectType);
    }

    public void UpdateAttributesLayout_WCF(Guid a_objectType, Layout a_layout)
    {
      UpdateAttributesLayout_INT(a_objectType,a_layout);
    }

    /// <summary>
    /// Deletion is offered only through this WCF entry point; there is no role-guarded counterpart
    /// in this class.
    /// </summary>
    public void DeleteAttributes_WCF(Guid a_objectType,string a_objectId)
    {
      DeleteAttributes_INT(a_objectType,a_objectId);
    }

    private void DeleteAttributes_INT(Guid a_objectType,string a_objectId)
    {            
      // All items of the object are removed inside one transaction with a single Commit, so an
      // exception partway through skips the Commit.
      using (var transaction = DataContext.Current().ContinueTransaction())
      {
        // Loads every attribute item stored for this object type and object id, one per template
        // that has a value.
        IList<AttributeItem> attributeItems= m_attributeRep.GetAttributesItem(a_objectType, a_objectId);
        foreach (AttributeItem attributeItem in attributeItems)
        {
          // Items are deleted by Id one at a time; the templates they point to are left in place.
          DataContext.Current().DeleteById<AttributeItem>(true,attributeItem.Id);
        }
        transaction.Commit();
      }
    }

    #endregion


    #region Private fields

    /// <summary>
    /// Repozytorium atrybutów
    /// </summary>
    private readonly IAttributeRepository m_attributeRep;
    /// <summary>
    /// Repozytorium szablonow
    /// </summary>
    private readonly IAttributeTemplateRepository m_templateRep;

    /// <summary>
    /// Holds one AttributesLayout per object type, read and written by the layout methods.
    /// </summary>
    private readonly IAttributesLayoutRepository m_layoutRep;

    /// <summary>
    /// Only used when a layout is first created, to find the configuration object the new layout
    /// belongs to.
    /// </summary>
    private readonly IAttributeConfigurationRepository m_configurationRep;

    #endregion
   

    #region Private methods

    private IList<AttributeTemplateDT> GetAttributes_INT(Guid a_objectType, string a_objectId, bool? a_visible, string a_name)
    {
      int count;
      // Templates are filtered by a_name and a_visible and ordered by "Index" with the flag true;
      // each is paired with the first stored item for this object and template name, or null when
      // the object has no value for it yet, so every matching template appears even without a
      // value.
      return m_templateRep.GetAttributes(a_objectType, null, a_name, a_visible, null, null, "Index", true, out count).Select(o => new AttributeTemplateDT(o,m_attributeRep.GetAttributesItem(a_objectType,a_objectId,null,o.Name).FirstOrDefault())).ToList();
    }

    /// <summary>
    /// Odczytanie listy atrybutów na podstawie nazwy szablonu.
    /// </summary>
    /// <param name="a_name">Name szablonu atrybutu </param>
    /// <returns>Lista atrybutów</returns>
    private IEnumerable<AttributeItemDT> GetAttributesItemByAttributeName_INT(Guid a_objectType,string a_objectId, string a_name, object a_value)
    {
      // The items are copied into a List of DTOs here, so the repository query has run by the time
      // the result is returned.
      return m_attributeRep.GetAttributesItem(a_objectType,a_objectId, null, a_name, a_value).Select(o=>new AttributeItemDT(o)).ToList();    
    }
    /// <summary>
    /// Aktualizacja atrybutów
    /// </summary>      
    private Dictionary<string, DomainEvent> UpdateAttributesItem_INT(Guid a_objectType,string a_objectId, IDictionary<string, string> a_templateValue)
    {
      // Collects at most one event per template name; validation failures are reported here rather
      // than thrown.
      Dictionary<string , DomainEvent> eventDictionary=new Dictionary<string, DomainEvent>();
      using(var transaction= DataContext.Current().ContinueTransaction())
      {
        int count;
        // All templates of the object type are loaded with no further filters; keys in
        // a_templateValue that match no template name are ignored.
        IEnumerable<AttributeTemplate> templates = m_templateRep.GetAttributes(a_objectType, null, null, null, null, null, null, null, out count);
        // A null result is treated as an internal error and reported under the empty-string key.
        if (templates != null)
        {
          bool eventCollectionIsEmpty = true;
          foreach (var template in templates)
          {
            // Only templates the caller sent a value for are touched, so omitted attributes keep
            // their stored values.
            if (a_templateValue.ContainsKey(template.Name))
            {
              AttributeItem attributeItem = m_attributeRep.GetAttributesItem(a_objectType, a_objectId, null, template.Name).FirstOrDefault();
              // The first write of a value creates the item: it is bound to the object id and
              // template, given an empty AttributeData and stored before its value is set.
              if (attributeItem == null)
              {
                attributeItem = new AttributeItem();
                AttributeData attributeData = new AttributeData();
                attributeItem.UpdateItemInfo(a_objectId, template, attributeData);
                m_attributeRep.Store(attributeItem);
              }
            
              List<DomainEvent> _validationInformation = new List<DomainEvent>();
              // SetValue appends its validation events to the list instead of throwing; the value
              // is looked up by the item's own template name.
              attributeItem.SetValue(a_templateValue[attributeItem.Template.Name], _validationInformation);
              if (_validationInformation.Count > 0) // eventy z walidacji wartości atrybutu
              {
                // Only the first event per template is kept. Dictionary.Add throws
                // ArgumentException if two templates with the same name both produce events.
                eventDictionary.Add(template.Name, _validationInformation.First());
                eventCollectionIsEmpty = false;
              }
            }
          }
          // One failing template blocks the Commit for all of them. For example, with input
          // {Color: red, Size: x} where only Size fails, the result is {Size: event} and the Color
          // change is not committed either.
          if (eventCollectionIsEmpty)
          {
            transaction.Commit();
            // ActionSuccess is raised only after Commit, and only when the result dictionary is
            // empty.
            DomainEvents.ActionSuccess.Raise();
            return eventDictionary;
          }

        }
        else
        {
          // template nie istnieje co oznacza bład wewnętrzny w systemie
          eventDictionary.Add("", DomainEvents.Error);

        }
      }
      // Reached after a validation failure or a null template list; the transaction is disposed
      // without Commit in both cases.
      return eventDictionary;
    }

    /// <summary>
    /// Walidacja atrybutów
    /// </summary>      
    private Dictionary<string, DomainEvent> ValidationAttributesItem_INT(Guid a_objectType,IDictionary<string, string> a_templateValue)
    {
      // Same shape as UpdateAttributesItem_INT, but it checks values against the templates only
      // and opens no transaction.
      Dictionary<string, DomainEvent> eventDictionary = new Dictionary<string, DomainEvent>();

      int count;
      IEnumerable<AttributeTemplate> templates = m_templateRep.GetAttributes(a_objectType, null, null, null, null, null, null, null, out count);
      if (templates != null)
      {
        bool eventCollectionIsEmpty = true;
        foreach (var template in templates)
        {
          if (a_templateValue.ContainsKey(template.Name))
          {
            List<DomainEvent> _validationInformation = new List<DomainEvent>();
            // ValidateValue works on the template alone, so a value can be checked before any item
            // exists for an object.
            template.ValidateValue(a_templateValue[template.Name], _validationInformation);
            if (_validationInformation.Count > 0) // eventy z walidacji wartości atrybutu
            {
              eventDictionary.Add(template.Name, _validationInformation.First());
              eventCollectionIsEmpty = false;
            }
          }
        }
        // An empty dictionary here also raises ActionSuccess, the same success signal as a
        // committed update.
        if (eventCollectionIsEmpty)
        {
          DomainEvents.ActionSuccess.Raise();
          return eventDictionary;
        }

      }
      else
      {
        // template nie istnieje co oznacza bład wewnętrzny w systemie
        eventDictionary.Add("", DomainEvents.Error);

      }
      // Holds either the first event per failing template or the single error entry under the
      // empty-string key.
      return eventDictionary;
    }

    /// <summary>
    /// Odczytanie layout
    /// </summary>
    private AttributesLayout GetAttributesLayout_INT(Guid a_objectType)
    {
      // May return null when no layout has been stored for the object type yet.
      return m_layoutRep.GetAttributesLayout(a_objectType);
    }

    /// <summary>
    /// Aktualizacja layout
    /// </summary>
    private void UpdateAttributesLayout_INT(Guid a_objectType, Layout a_layout)
    {
      // Serialization happens before the transaction opens, so a layout that cannot be serialized
      // fails before anything is read or written.
      string body = Serializer.Serialize(a_layout);

      using (var transaction = DataContext.Current().ContinueTransaction())
      {
        AttributesLayout layout = m_layoutRep.GetAttributesLayout(a_objectType);
        // An existing layout only gets its body replaced; otherwise a new one is inserted.
        if (layout != null)
        {
          layout.UpdateBody(body);
        }
        else
        {
          int count;
          // The new layout is tied to the first configuration object of this type; FirstOrDefault
          // gives null when there is none.
          layout = new AttributesLayout(m_configurationRep.GetAttributesObjects(a_objectType, null, null, null, null, null, null, out count).FirstOrDefault(),body);
          DataContext.Current().Insert(layout);
        }

        // One Commit covers both the update and the insert path.
        transaction.Commit();
      }
    }
    #endregion

    #region Implementation of IVersionProvider

    /// <summary>
    /// Returns attribute items first and then attribute templates, each wrapped with the operation
    /// recorded for its id since a_dateTime.
    /// </summary>
    public IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
    {
      var result = new List<SyndicationItem>();
      using (DataContext.Current().ContinueTransaction())
      {
        // GetModifiedIds turns the item versions changed since a_dateTime into a map from object
        // id to Operation; its keys select the entities loaded next.
        Dictionary<object, Operation> modifiedItems = GetModifiedIds(VersionService.GetModifiedObjects<AttributeItemVersion>(a_dateTime));
        // Atrybuty (usunięte lub zmienione w międzyczasie)

        List<AttributeItemDT> modifiedItemDt = DataContext.Current().GetByIds<AttributeItem>(modifiedItems.Keys).Select(a_item => new AttributeItemDT(a_item)).ToList();

        foreach (AttributeItemDT version in modifiedItemDt)
        {
          // The operation is looked up by the DTO's Id, so the Id must match the key used in the
          // version map.
          SyndicationItem syndicationItem = GetSyndicationItem(modifiedItems[version.Id], typeof(AttributeItem), version);
          result.Add(syndicationItem);
        }

        // The same variable is reused for templates after the item loop has finished with it.
        modifiedItems = GetModifiedIds(VersionService.GetModifiedObjects<AttributeTemplateVersion>(a_dateTime));
        // Szablony atrybutów
        List<AttributeTemplateDT> modifiedTemplateDt = DataContext.Current().GetByIds<AttributeTemplate>(modifiedItems.Keys).Select(a_template => new AttributeTemplateDT(a_template)).ToList();

        foreach (AttributeTemplateDT version in modifiedTemplateDt)
        {
          SyndicationItem syndicationItem = GetSyndicationItem(modifiedItems[version.Id], typeof(AttributeTemplate), version);
          result.Add(syndicationItem);
        }
        // The result is returned inside the using scope; both queries run within it.
        return result;
      }
    }

    public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
    {
        bool isItem;
        // A separate reader only peeks at the payload type; it is disposed before ReadContent,
        // which reads the content again from the start.
        using (XmlDictionaryReader reader = a_content.GetReaderAtContent())
        {
          // Steps past the wrapping content element so IsStartObject sees the serialized DTO
          // element itself.
          reader.ReadStartElement();
          // IsStartObject checks whether the current element matches the data contract name of
          // AttributeItemDT; anything else is read as an AttributeTemplateDT.
          isItem = new DataContractSerializer(typeof(AttributeItemDT)).IsStartObject(reader);
        }
        // Exactly one of the two DTOs is read, selected by isItem.
        AttributeItemDT attributeItemDt = isItem ? a_content.ReadContent<AttributeItemDT>() : null;
        AttributeTemplateDT attributeTemplateDt = isItem ? null : a_content.ReadContent<AttributeTemplateDT>();
        if (attributeItemDt != null)
        {
            // Item import also imports the item's template first unless the operation is Delete.
            return SaveAttributeItemVersion(attributeItemDt, a_operation);
        }
        if (attributeTemplateDt != null)
        {
          return SaveAttributeTemplateVersion(attributeTemplateDt, a_operation);
        }
        // Reached only when ReadContent yields null for the chosen type.
        return new List<SyndicationItem>();
    }

    /// <summary>
    /// Zapisuje proces zmian. Na podstawie tego co wyciągnie z tabeli versions 
    /// </summary>
    /// <param name="a_attributeTemplateDt">Obiekt na którym nastąpiła zmiana</param>
    /// <param name="a_operation">Proces który się odbył</param>
    private static IEnumerable<SyndicationItem> SaveAttributeTemplateVersion(AttributeTemplateDT a_attributeTemplateDt,Operation a_operation)
    {
      // Nothing is ever added to this list, so callers always get an empty sequence.
      var result=new List<SyndicationItem>();
      // Nie mozna zapisać zmian z importu jeżeli zasób nie istnieje w bazie
      // Oznacza to, że błąd w logice jeżeli doszlo do tego miejsca
      if (a_attributeTemplateDt.Id <= 0)
      {
        throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
      }

      switch (a_operation)
      {
        case Operation.Create:
        case Operation.Update:
          {
            using (var transaction = DataContext.Current().ContinueTransaction())
            {
              bool inserAttributeType = false;
              bool insertAttributeObjectType = false;
              bool insertAttributeTemplate = false;


              // The template, its object type and its attribute type are each looked up by the Id
              // carried in the DTO, so imported rows keep the source system's Ids.
              AttributeTemplate attributeTemplate = DataContext.Current().GetById<AttributeTemplate>(a_attributeTemplateDt.Id);
              AttributeObjectType attributeObjectType =
                  DataContext.Current().GetById<AttributeObjectType>(a_attributeTemplateDt.ObjectType.Id);
              AttributeType attributeType = DataContext.Current().GetById<AttributeType>(a_attributeTemplateDt.Type.Id);

              // Whether the type row is inserted or updated is decided before the type-specific
              // blocks replace attributeType.
              if (attributeType == null)
              {
                inserAttributeType = true;
              }
              // The kind flags are tested one after another; each block that matches reuses the
              // loaded type or creates a new subclass and copies its own set of limits.
              if (a_attributeTemplateDt.Type.IsBool)
              {
                BoolAttributeType boolAttributeType;
                if (attributeType == null)
                {
                  boolAttributeType = new BoolAttributeType();
                }
                else
                {
                  boolAttributeType = attributeType as BoolAttributeType;
                }

                boolAttributeType.SetImportedValues(a_attributeTemplateDt.Type.Id,
                    a_attributeTemplateDt.Type.Description, a_attributeTemplateDt.Type.TypeName);
                attributeType = boolAttributeType;
              }

              if (a_attributeTemplateDt.Type.IsDecimal)
              {
                DecimalAttributeType decimalAttributeType;
                if (attributeType == null)
                {
                  decimalAttributeType = new DecimalAttributeType();
                }
                else
                {
                  decimalAttributeType = attributeType as DecimalAttributeType;
                }
                // The decimal and int kinds copy Min and Max; the string kind also copies Pattern;
                // the bool kind copies only Id, Description and TypeName.
                decimalAttributeType.SetImportedValues(a_attributeTemplateDt.Type.Id, a_attributeTemplateDt.Type.Description, a_attributeTemplateDt.Type.TypeName, a_attributeTemplateDt.Type.Min, a_attributeTemplateDt.Type.Max);
                attributeType = decimalAttributeType;
              }

              if (a_attributeTemplateDt.Type.IsString)
              {
                StringAttributeType stringAttributeType;
                if (attributeType == null)
                {
                  stringAttributeType = new StringAttributeType();
                }
                else
                {
                  stringAttributeType = attributeType as StringAttributeType;
                }
                stringAttributeType.SetImportedValues(a_attributeTemplateDt.Type.Id, a_attributeTemplateDt.Type.Description, a_attributeTemplateDt.Type.TypeName, a_attributeTemplateDt.Type.Pattern, a_attributeTemplateDt.Type.Min, a_attributeTemplateDt.Type.Max);
                attributeType = stringAttributeType;

              }

              if (a_attributeTemplateDt.Type.IsInt)
              {
                IntAttributeType intAttributeType;
                if (attributeType == null)
                {
                  intAttributeType = new IntAttributeType();
                }
                else
                {
                  intAttributeType = attributeType as IntAttributeType;
                }

                intAttributeType.SetImportedValues(a_attributeTemplateDt.Type.Id, a_attributeTemplateDt.Type.Description, a_attributeTemplateDt.Type.TypeName, a_attributeTemplateDt.Type.Min, a_attributeTemplateDt.Type.Max);
                attributeType = intAttributeType;
              }

              // The attribute type is stored first, then the object type, then the template, so
              // the template's references point at rows already written in this transaction.
              if (inserAttributeType)
              {
                DataContext.Current().Insert(attributeType);
              }
              else
              {
                DataContext.Current().SubmitChanges();
              }

              if (attributeObjectType == null)
              {
                insertAttributeObjectType = true;
                attributeObjectType = new AttributeObjectType();
              }
              // Imported values are copied onto the existing or newly created object type the same
              // way in both cases.
              attributeObjectType.SetImportedValues(a_attributeTemplateDt.ObjectType.Id, a_attributeTemplateDt.ObjectType.Description, a_attributeTemplateDt.ObjectType.ObjectType, a_attributeTemplateDt.ObjectType.TypeName);

              if (insertAttributeObjectType)
              {
                DataContext.Current().Insert(attributeObjectType);
              }
              else
              {
                DataContext.Current().SubmitChanges();
              }

              if (attributeTemplate == null)
              {
                attributeTemplate = new AttributeTemplate();
                insertAttributeTemplate = true;
              }

              // The template is linked to the resolved object type and attribute type before its
              // own fields are imported.
              attributeTemplate.UpdateObjectType(attributeObjectType);
              attributeTemplate.UpdateType(attributeType);
              attributeTemplate.SetImportedValues(a_attributeTemplateDt.Id, a_attributeTemplateDt.Index, a_attributeTemplateDt.Name, a_attributeTemplateDt.Visible, a_attributeTemplateDt.Required);
              if (insertAttributeTemplate)
              {
                DataContext.Current().Insert(attributeTemplate);
              }
              else
              {
                DataContext.Current().SubmitChanges();
              }
              // One Commit covers the type, object type and template writes.
              transaction.Commit();
            }

            break;
          }
        case Operation.Delete:
          {
            // Delete runs without opening a transaction here; a missing template is skipped
            // without error.
            AttributeTemplate attributeTemplate = DataContext.Current().GetById<AttributeTemplate>(a_attributeTemplateDt.Id);
            if (attributeTemplate != null)
            {
              DataContext.Current().Delete(attributeTemplate);
            }
            break;
          }
      }
      return result;
    }

    /// <summary>
    /// For Create and Update the template is imported and committed before this item's Id is
    /// checked, so an item with an Id of zero or less still leaves its template saved.
    /// </summary>
    private static IEnumerable<SyndicationItem> SaveAttributeItemVersion(AttributeItemDT a_attributeItemDt, Operation a_operation)
    {
        if (a_operation != Operation.Delete)
        {
            SaveAttributeTemplateVersion(a_attributeItemDt.Template, a_operation);
        }
        var result = new List<SyndicationItem>();
        // Nie mozna zapisać zmian z importu jeżeli zasób nie istnieje w bazie
        // Oznacza to, że błąd w logice jeżeli doszlo do tego miejsca
        if (a_attributeItemDt.Id <= 0)
        {
            throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
        }

        switch (a_operation)
        {
            case Operation.Create:
            case Operation.Update:
                {
                    using (var transaction = DataContext.Current().ContinueTransaction())
                    {
                        bool insert = false;

                        AttributeItem attributeItem = DataContext.Current().GetById<AttributeItem>(a_attributeItemDt.Id);

                        if (attributeItem == null)
                        {
                            attributeItem = new AttributeItem();
                            insert = true;
                        }
                          // This SetValue overload takes no event list, so imported values are not
                          // reported through validation events.
                          attributeItem.SetValue(a_attributeItemDt.Value);
                          // Imported values set the item's Id and object id on an existing or a
                          // new item.
                          attributeItem.SetImportedValues(a_attributeItemDt.Id,a_attributeItemDt.ObjectId);

                          // result is still empty at this point, so the choice between Insert and
                          // SubmitChanges depends on insert alone.
                          if (insert && result.Count() == 0)
                        {
                            DataContext.Current().Insert(attributeItem);
                        }
                        else
                        {
                            DataContext.Current().SubmitChanges();
                        }
                        transaction.Commit();
                    }

                    break;
                }
            case Operation.Delete:
                {
                    // As with templates, deletion of a missing item is skipped without error.
                    AttributeItem attributeItem = DataContext.Current().GetById<AttributeItem>(a_attributeItemDt.Id);
                    if (attributeItem != null)
                    {
                        DataContext.Current().Delete(attributeItem);
                    }
                    break;
                }
        }
        // Always an empty list; the work is in the stored changes.
        return result;
    }

    #endregion
  }
}
