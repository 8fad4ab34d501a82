using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using RentaRel.archITekt.Core.Integrity;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.BusinessPlatform.Lists.Strategies;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Exceptions;
using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Lists.ControlDefinition {
  /// <summary>
  /// The definition of a list, as stored in the version server.
  /// </summary>
  public class ListDefinition : IRightsConfigurable, IIntegrity {
    private static readonly XmlSerializer Sm_serializer = new XmlSerializer(typeof(ListDefinition));

    /// <summary>
    /// Gets or sets the right that guards the list.
    /// </summary>
    [XmlIgnore]
    public DynamicValue<VersionId> Right { get; set; }

    [XmlIgnore]
    public VersionId Id { get; set; }

    [XmlIgnore]
    public DynamicValue<string> Title { get; set; }

    [XmlIgnore]
    public DynamicValue<string> ToolbarTitle { get; set; }

    /// <summary>
    /// Gets or sets what the list is built of: columns, filters and their groups.
    /// </summary>
    [XmlIgnore]
    public Config ConfigList { get; set; } = new Config();

    [XmlIgnore]
    public Config Config => ConfigList;

    [XmlIgnore]
    public DataLoaderDefinition DataLoaderDefinition { get; set; } = new DataLoaderDefinition();

    [XmlIgnore]
    public ActionDataPanelDefinition ActionPanel { get; set; } = new ActionDataPanelDefinition();

    /// <summary>
    /// Gets or sets the id of the action run on a row's double click.
    /// </summary>
    [XmlIgnore]
    public DynamicValue<Guid> DefaultAction { get; set; }

    [XmlIgnore]
    public List<CustomEvent> CustomEvents { get; set; } = new List<CustomEvent>();

    /// <summary>
    /// Gets or sets the handlers run before the list renders, and before and after its filters are reset.
    /// </summary>
    [XmlIgnore]
    public DynamicHandler ListPreRenderStart { get; set; }

    [XmlIgnore]
    public DynamicHandler ResetStart { get; set; }

    [XmlIgnore]
    public DynamicHandler ResetEnd { get; set; }

    [XmlIgnore]
    public SortDef DefaultSort { get; set; }

    [XmlIgnore]
    public DynamicValue<string> EmptyListMessage { get; set; }

    [XmlIgnore]
    public DynamicValue<string> RowNotSelectedMessage { get; set; }

    public string RowNotSelectedMessageType { get; set; }

    /// <summary>
    /// Gets or sets the data structure of the element the list is shown for, if any.
    /// </summary>
    [XmlIgnore]
    public StructureReference ParentStructure { get; set; }

    public bool FillOnStart { get; set; }

    public bool AllowPaging { get; set; }

    public bool AllowScrolling { get; set; }

    public int PageSize { get; set; }

    public bool ShowBottomPanel { get; set; }

    public int Height { get; set; }

    public bool IsHorizontalLayout { get; set; }

    public string JavaScriptOnPage { get; set; }

    public bool? RefreshList { get; set; }

    public int RefreshInterval { get; set; }

    public SelectionType SelectionType { get; set; }

    public bool ShowToggleBtn { get; set; }

    public bool AutoFitColumn { get; set; }

    public bool VerticalOnMobile { get; set; }

    public bool ResetListVisible { get; set; }

    public ListActionPanelPositions ListActionPanelPosition { get; set; }

    /// <summary>
    /// Reads a list definition from its stored XML.
    /// </summary>
    public static ListDefinition LoadFromXml(string a_xml) {
      using (var reader = new StringReader(a_xml)) {
        return (ListDefinition)Sm_serializer.Deserialize(reader);
      }
    }

    /// <summary>
    /// Gets the valid definition of the list from the version server; null when there is none.
    /// </summary>
    public static ListDefinition LoadFromVersionServerCache(VersionId a_listId) {
      try {
        return ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<ListDefinition>(a_listId);
      } catch (VersionNotExistsException) {
        return null;
      }
    }

    /// <inheritdoc />
    public IntegrityCheck Check(IntegrityContext a_context) {
      return new IntegrityCheck();
    }

    /// <summary>
    /// Creates an expression over the list's data.
    /// </summary>
    public ValueExpression CreateValueExpression() {
      return new ExpressionGroup().CreateExpression();
    }
  }

  /// <summary>
  /// A reference to a data structure by its id.
  /// </summary>
  public class StructureReference {
    public string Id { get; set; }
  }
}
