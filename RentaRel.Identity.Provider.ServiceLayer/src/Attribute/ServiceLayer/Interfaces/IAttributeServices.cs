using System;
using System.Collections.Generic;
using History.ServiceLayer.Versions;
using Attribute.DomainModel;
using Attribute.ServiceLayer.Utils.Designer;
using Attribute.ServiceLayer.DataTransfer;
using DomainModelEvents;

namespace Attribute.ServiceLayer.Interfaces
{
/// <summary>
/// Contract for reading, checking and storing custom attribute values per object; the _WCF members
/// mirror the others for service calls.
/// </summary>
public interface IAttributeServices : IVersionProvider
{
/// <summary>
/// Pobiera zestaw attributow przypiętych do danego typu
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_objectId"></param>
/// <param name="a_visible"></param>
/// <param name="a_name"></param>
/// <returns></returns>
IList<AttributeTemplateDT> GetAttributes(Guid a_objectType, string a_objectId, bool? a_visible, string a_name);

/// <summary>
/// Aktualizuje wartosci w tabeli attributes
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_objectId"></param>
/// <param name="a_templateValue"></param>
/// <returns>Slownik z wypisanymi bledami</returns>
Dictionary<string, DomainModelEvents.DomainEvent> UpdateAttributesItem(Guid a_objectType, string a_objectId, IDictionary<string, string> a_templateValue);

/// <summary>
/// Zwraca slownik z wypisanymi bledami z walidacji
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_templateValue"></param>
/// <returns>Slownik z wypisanymi bledami</returns>
Dictionary<string, DomainModelEvents.DomainEvent> ValidationAttributesItem(Guid a_objectType, IDictionary<string, string> a_templateValue);

/// <summary>
/// Zwycsza atrybuty o zadanej nazwie i wartości
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_objectId"></param>
/// <param name="a_name"></param>
/// <param name="a_value"></param>
/// <returns></returns>
IEnumerable<AttributeItemDT> GetAttributesItemByAttributeName(Guid a_objectType, string a_objectId, string a_name, object a_value);

/// <summary>
/// Zwraca rozkład atrybutów
/// </summary>
/// <param name="a_objectType"></param>
/// <returns></returns>
AttributesLayout GetAttributesLayout(Guid a_objectType);

/// <summary>
/// Zamienia rozkład atrybutów do zadanego rozkładu
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="layout"></param>
void UpdateAttributesLayout(Guid a_objectType, Layout layout);

/// <summary>
/// Pobiera zestaw attributow przypiętych do danego typu (akcja WCF)
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_objectId"></param>
/// <param name="a_visible"></param>
/// <param name="a_name"></param>
/// <returns></returns>
IList<AttributeTemplateDT> GetAttributes_WCF(Guid a_objectType, string a_objectId, bool? a_visible, string a_name);

/// <summary>
/// Zwycsza atrybuty o zadanej nazwie i wartości (akcja WCF)
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_objectId"></param>
/// <param name="a_name"></param>
/// <param name="a_value"></param>
/// <returns></returns>
IEnumerable<AttributeItemDT> GetAttributesItemByAttributeName_WCF(Guid a_objectType, string a_objectId, string a_name, object a_value);

/// <summary>
/// Aktualizuje wartosci w tabeli attributes (akcja WCF)
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_objectId"></param>
/// <param name="a_templateValue"></param>
/// <returns>Slownik z wypisanymi bledami</returns>
Dictionary<string, DomainModelEvents.DomainEvent> UpdateAttributesItem_WCF(Guid a_objectType, string a_objectId,
IDictionary<string, string> a_templateValue);

/// <summary>
/// Zwraca slownik z wypisanymi bledami z walidacji (akcja WCF)
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_templateValue"></param>
/// <returns>Slownik z wypisanymi bledami</returns>
Dictionary<string, DomainModelEvents.DomainEvent> ValidationAttributesItem_WCF(Guid a_objectType, IDictionary<string, string> a_templateValue);

/// <summary>
/// Zwraca rozkład atrybutów (akcja WCF)
/// </summary>
/// <param name="a_objectType"></param>
/// <returns></returns>
AttributesLayout GetAttributesLayout_WCF(Guid a_objectType);

/// <summary>
/// Zamienia rozkład atrybutów do zadanego rozkładu (akcja WCF)
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_layout"></param>
void UpdateAttributesLayout_WCF(Guid a_objectType, Layout a_layout);

/// <summary>
/// usuwa atrybuty dla danego obiektu
/// </summary>
/// <param name="a_objectType"></param>
/// <param name="a_objectId"></param>
void DeleteAttributes_WCF(Guid a_objectType, string a_objectId);
}
}
