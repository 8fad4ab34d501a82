using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers.KendoCharts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.VersionServer;
using VTS2.Base.Data;
using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions
{
  /// <summary>
  /// Where an image (or icon) is read from: its path, the image store, or a field holding it (base64).
  /// </summary>
  public enum ImageSource
  {
    Path,
    Database,
    Base64
  }

  /// <summary>
  /// Where a tile leads: nowhere, to an address, or to a stored form or list.
  /// </summary>
  public enum LinkKind
  {
    None,
    Simple,
    VersionServer
  }

  /// <summary>
  /// The view a scheduler opens in.
  /// </summary>
  public enum SchedulerViews
  {
    Day,
    Week,
    Month
  }

  /// <summary>
  /// How a tree's levels are made: each level from its own list, or every level below the last from the last list.
  /// </summary>
  public enum TreeViewModes
  {
    FixedLevel,
    Recurrent
  }

  /// <summary>
  /// Which nodes of a tree the actions take: the leaves only, or any node (a menu).
  /// </summary>
  public enum ActionsModes
  {
    Default,
    Menu
  }

  /// <summary>
  /// A control showing another stored form beside a list, for the item chosen in it.
  /// </summary>
  public interface IPreviewForm
  {
    DynamicValue<VersionId> PreviewForm { get; }

    DynamicValue<string> PreviewControlName { get; }
  }

  public interface IAjaxControl : IBaseControl
  {
  }

  /// <summary>
  /// A button running its handler (an action) on the form.
  /// </summary>
  [Serializable]
  public class FieldButtonDefinition : ControlDefinition
  {
    public DynamicValue<string> ButtonText { get; set; }

    public DynamicValue<string> ToolTipDynamic { get; set; } = new EmptyValue<string>();

    public Guid? IconId { get; set; }

    public DynamicHandler ActionHandler { get; set; }

    public DynamicValue<bool> IsDisabled { get; set; }

    public bool ReadOnlyVisibility { get; set; }
  }

  /// <summary>
  /// A link whose address is a field of the record.
  /// </summary>
  [Serializable]
  public class LinkDefinition : ControlDefinition
  {
    public string Code { get; set; }

    public VtsPathWrapper DataSource { get; set; }

    public DynamicValue<string> LinkText { get; set; }
  }

  [Serializable]
  public class HTMLControlDefinition : ControlDefinition
  {
    public DynamicValue<string> Html { get; set; }
  }

  /// <summary>
  /// A part of the form loaded from an address.
  /// </summary>
  [Serializable]
  public class AjaxPageLoaderControlDefinition : ControlDefinition
  {
    public DynamicValue<string> DefaultUrl { get; set; }
  }

  /// <summary>
  /// A control showing binary content of the record (a file, an image), found under the record at its parent path.
  /// </summary>
  [Serializable]
  public abstract class BinaryControlDefinitionBase : ControlDefinition
  {
    [NonSerialized] private PathResolver m_parentResolver;
    [NonSerialized] private PathResolver m_parentInitialResolver;

    /// <summary>
    /// The path to the record holding the content in the form's record, once the form knows it.
    /// </summary>
    public PathResolver ParentResolver
    {
      get { return m_parentResolver; }
      set { m_parentResolver = value; }
    }

    /// <summary>
    /// The same path in the record as first read, once the form knows it.
    /// </summary>
    public PathResolver ParentInitialResolver
    {
      get { return m_parentInitialResolver; }
      set { m_parentInitialResolver = value; }
    }
  }

  [Serializable]
  public class BinaryDataViewerDefinition : BinaryControlDefinitionBase
  {
    public VtsPathWrapper BlobDataSource { get; set; }

    public VtsPathWrapper NameDataSource { get; set; }

    public DynamicValue<string> EmptyText { get; set; }

    public DynamicValue<string> PreviewHeight { get; set; }
  }

  [Serializable]
  public class ImageDefinition : BinaryControlDefinitionBase
  {
    public ImageSource ImageSource { get; set; }

    public VtsPathWrapper ImagePath { get; set; }

    public VtsPathWrapper ImageName { get; set; }

    public Guid? ImageId { get; set; }

    public DynamicValue<string> ImageWidth { get; set; }

    public DynamicValue<string> ImageHeight { get; set; }
  }

  public interface ITileControlDefinition
  {
    DynamicValue<string> Styles { get; }
    ImageSource IconSource { get; }
    VtsPathWrapper Icon { get; }
    VtsPathWrapper IconName { get; }
    Guid? IconId { get; }
    DynamicValue<string> IconWidth { get; }
    DynamicValue<string> IconHeight { get; }
    DynamicValue<string> MainText { get; }
    DynamicValue<string> InfoText { get; }
    LinkKind LinkKind { get; }
    DynamicValue<string> SimpleLink { get; }
    DynamicValue<VersionId> VersionServerLink { get; }
  }

  /// <summary>
  /// A tile: an icon with a main and an informative text, leading to an address or a stored element.
  /// </summary>
  [Serializable]
  public class TileControlDefinition : BinaryControlDefinitionBase, ITileControlDefinition
  {
    public ImageSource IconSource { get; set; }
    public VtsPathWrapper Icon { get; set; }
    public VtsPathWrapper IconName { get; set; }
    public Guid? IconId { get; set; }
    public DynamicValue<string> IconWidth { get; set; }
    public DynamicValue<string> IconHeight { get; set; }
    public DynamicValue<string> MainText { get; set; } = new EmptyValue<string>();
    public DynamicValue<string> InfoText { get; set; } = new EmptyValue<string>();
    public LinkKind LinkKind { get; set; }
    public DynamicValue<string> SimpleLink { get; set; } = new EmptyValue<string>();
    public DynamicValue<VersionId> VersionServerLink { get; set; } = new EmptyValue<VersionId>();
  }

  /// <summary>
  /// A file kept in a binary field of the record, with its name in the bound field.
  /// </summary>
  [Serializable]
  public class FileUploaderDefinition : DataBoundControlDefinition
  {
    public VtsPathWrapper BlobDataSource { get; set; }

    public string FileExtensions { get; set; }

    public long MaxFileSize { get; set; }

    public bool ShowFileName { get; set; }

    public DynamicValue<bool> IsUploadButtonVisible { get; set; }

    public DynamicValue<bool> IsChangeButtonVisible { get; set; }

    public DynamicValue<bool> IsDeleteButtonVisible { get; set; }
  }

  /// <summary>
  /// Files kept as the elements of a list of the record.
  /// </summary>
  [Serializable]
  public class MultipleFileUploaderDefinition : DataBoundControlDefinition
  {
    public VtsPathWrapper ListDataSource { get; set; }

    public VtsPathWrapper BlobDataSource { get; set; }

    public string FileExtensions { get; set; }

    public long MaxFileSize { get; set; }

    public long MaxAggregatedFilesSize { get; set; }

    public bool ShowFileName { get; set; }

    public DynamicValue<bool> IsDeleteButtonVisible { get; set; }
  }

  /// <summary>
  /// The province, district, community, city, street and zip code fields of an address, named by their controls.
  /// </summary>
  [Serializable]
  public class MpaLoaderDefinition : ControlDefinition
  {
    public string ProvinceName { get; set; }
    public string DistrictName { get; set; }
    public string CommunityName { get; set; }
    public string CityName { get; set; }
    public string StreetName { get; set; }
    public string ZipCodeName { get; set; }
    public bool InitializeControlMpa { get; set; }
    public bool RequiredZipCodeFirst { get; set; }
  }

  public interface ISliderControlDefinition
  {
    string DestinationType { get; set; }
  }

  /// <summary>
  /// A slider over a number field, possibly tied to a text box of the form showing the same value.
  /// </summary>
  [Serializable]
  public class SliderControlDefinition : DataBoundControlDefinition, ISliderControlDefinition
  {
    public DynamicValue<decimal> SmallStep { get; set; }
    public DynamicValue<decimal> LargeStep { get; set; }
    public DynamicValue<decimal> Min { get; set; }
    public DynamicValue<decimal> Max { get; set; }
    public DynamicValue<KendoControlOrientation> Orientation { get; set; } = new EmptyValue<KendoControlOrientation>();
    public string RelatedTextBoxControlName { get; set; }
    public SliderDataType DataType { get; set; }
    public DynamicValue<bool> ShowButtons { get; set; }
    public SliderTickPlacement TickPlacement { get; set; }
    public DynamicHandler OnChanged { get; set; }
    public DynamicValue<bool> DisableRelatedControl { get; set; }

    /// <summary>
    /// The short name of the System type the value is stored as ("Decimal", "Int32").
    /// </summary>
    public string DestinationType { get; set; }
  }

  public interface IProgressBarControlDefinition
  {
    DynamicValue<int> ChunkCount { get; }
    DynamicValue<decimal> Min { get; }
    DynamicValue<decimal> Max { get; }
    DynamicValue<KendoControlOrientation> Orientation { get; }
    DynamicValue<bool> Reverse { get; }
    DynamicValue<bool> ShowStatus { get; }
    ProgressBarType Type { get; }
    DynamicValue<string> Title { get; }
    DynamicValue<string> Color { get; }
    string DestinationType { get; }
  }

  [Serializable]
  public class ProgressBarControlDefinition : DataBoundControlDefinition, IProgressBarControlDefinition
  {
    public DynamicValue<int> ChunkCount { get; set; }
    public DynamicValue<decimal> Min { get; set; }
    public DynamicValue<decimal> Max { get; set; }
    public DynamicValue<KendoControlOrientation> Orientation { get; set; } = new EmptyValue<KendoControlOrientation>();
    public DynamicValue<bool> Reverse { get; set; }
    public DynamicValue<bool> ShowStatus { get; set; }
    public ProgressBarType Type { get; set; }
    public DynamicValue<string> Title { get; set; }
    public DynamicValue<string> Color { get; set; }
    public string DestinationType { get; set; }
  }

  /// <summary>
  /// A series of a chart: the query giving its categories and values.
  /// </summary>
  [Serializable]
  public class ChartSeriesDefinition
  {
    public string Name { get; set; }

    public string SqlQuery { get; set; }

    public string CategoryColumnName { get; set; }

    public string ValueColumnName { get; set; }

    public DynamicValue<string> Color { get; set; }
  }

  [Serializable]
  public class ChartPieSeriesDefinition : ChartSeriesDefinition
  {
  }

  public interface IChartControlDefinition
  {
    DynamicValue<string> Title { get; }
    ChartType ChartType { get; }
    ChartStyle ChartStyle { get; }
    string ValueFormat { get; }
    string ValueDisplayFormat { get; }
    string CategoryAxisFormat { get; }
    string JavaScriptCode { get; }
    DynamicValue<int> ParentId { get; }
    List<ChartSeriesDefinition> Series { get; }
    ChartPieSeriesDefinition PieSeries { get; }
  }

  /// <summary>
  /// A chart of the series its queries give, for the form's record (the queries' "@Parent").
  /// </summary>
  [Serializable]
  public class ChartControlDefinition : ControlDefinition, IChartControlDefinition
  {
    public DynamicValue<string> Title { get; set; }
    public ChartType ChartType { get; set; }
    public ChartStyle ChartStyle { get; set; }
    public string ValueFormat { get; set; }
    public string ValueDisplayFormat { get; set; }
    public string CategoryAxisFormat { get; set; }
    public string JavaScriptCode { get; set; }
    public DynamicValue<int> ParentId { get; set; } = new EmptyValue<int>();
    public List<ChartSeriesDefinition> Series { get; set; } = new List<ChartSeriesDefinition>();
    public ChartPieSeriesDefinition PieSeries { get; set; }
  }

  /// <summary>
  /// A scheduler showing the rows of a stored list as events, with handlers for editing them.
  /// </summary>
  [Serializable]
  public class SchedulerControlDefinition : ControlDefinition
  {
    public DynamicValue<VersionId> ListId { get; set; } = new EmptyValue<VersionId>();
    public Parameters Parameters { get; set; }
    public DynamicValue<DateTime> StartDateValue { get; set; }
    public DynamicValue<DateTime> EndDateValue { get; set; }
    public DynamicValue<string> TitleValue { get; set; }
    public DynamicValue<string> EventColor { get; set; }
    public string SchedulerHeight { get; set; }
    public DynamicValue<bool> ShowPDFExport { get; set; }
    public DynamicValue<bool> ShowWorkHours { get; set; }
    public DynamicValue<DateTime> WorkDayStart { get; set; }
    public DynamicValue<DateTime> WorkDayEnd { get; set; }
    public bool ShowViewDayButton { get; set; } = true;
    public bool ShowViewWeekButton { get; set; } = true;
    public bool ShowViewMonthButton { get; set; } = true;
    public SchedulerViews SchedulerDefaultView { get; set; }
    public bool MonthAdaptiveSlotHeight { get; set; }
    public int MonthEventsPerDay { get; set; }
    public DynamicHandler OnEventEdit { get; set; }
    public DynamicHandler OnEventDelete { get; set; }
    public DynamicHandler OnEventCreate { get; set; }
    public DynamicHandler OnEventMove { get; set; }
    public DynamicHandler OnEventResize { get; set; }

    /// <summary>
    /// The list's row tree registered in the form's expression group, when its expressions read the list.
    /// </summary>
    [NonSerialized] private ExprGroupDataProviderRegistration m_listRegistration;

    public ExprGroupDataProviderRegistration ListExpressionGroupRegistration
    {
      get { return m_listRegistration; }
      set { m_listRegistration = value; }
    }
  }

  /// <summary>
  /// A tree whose levels are the rows of stored lists.
  /// </summary>
  [Serializable]
  public class TreeViewDefinition : ControlDefinition, ITreeView
  {
    public List<TreeLevelDefinition> TreeLevels { get; set; } = new List<TreeLevelDefinition>();
    public TreeViewModes TreeMode { get; set; }
    public ActionsModes ActionsMode { get; set; }
    public bool WrapNodeText { get; set; }
  }

  /// <summary>
  /// A stored list shown in the form, with its parameters and the form previewing its chosen row.
  /// </summary>
  [Serializable]
  public class ListWrapperDefinition : ContainerDefinition, IPreviewForm
  {
    public DynamicValue<VersionId> List { get; set; }
    public Parameters Parameters { get; set; }
    public bool RenderContentOnly { get; set; }
    public bool IsPreviewSwitchOn { get; set; }
    public DynamicValue<VersionId> PreviewForm { get; set; }
    public DynamicValue<string> PreviewControlName { get; set; }
  }

  /// <summary>
  /// A list of the record's sub-records laid out in columns, one column for each element.
  /// </summary>
  [Serializable]
  public class VerticalListDefinition : ContainerDefinition
  {
    public VtsPathWrapper MainDataSource { get; set; }
    public bool FirstColumnAsHeader { get; set; }
    public DynamicValue<int> ElementColumnSpan { get; set; }
  }
}

namespace RentaRel.BusinessPlatform.Forms.Enums
{
  /// <summary>
  /// Where a list of repeated sub-records shows the delete button of an element.
  /// </summary>
  public enum DeleteButtonLocations
  {
    BottomStatic,
    Header,
    Right,
    Table
  }

  /// <summary>
  /// What deleting an element of a list removes: the element only, or with the records under it.
  /// </summary>
  public enum ElementDeleteMode
  {
    Normal,
    Cascade
  }
}

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces
{
  using RentaRel.BusinessPlatform.Forms.ControlDefinitions;

  /// <summary>
  /// How a list of repeated sub-records shows its elements.
  /// </summary>
  public enum ListMode
  {
    Normal,
    ReadOnly,
    AutoExtend,
    Comment,
    Accordion,
    Tabs,
    TabStrip
  }

  /// <summary>
  /// A tree of stored lists' rows, by its levels.
  /// </summary>
  public interface ITreeView
  {
    List<TreeLevelDefinition> TreeLevels { get; }
  }

  /// <summary>
  /// A level of a tree: the list giving its nodes, their text and style, and whether they have children.
  /// </summary>
  [Serializable]
  public class TreeLevelDefinition : IPreviewForm
  {
    public DynamicValue<VersionId> ListId { get; set; }
    public DynamicValue<string> NodeText { get; set; }
    public DynamicValue<string> NodeStyle { get; set; } = new EmptyValue<string>();
    public DynamicValue<bool> HasChildren { get; set; }
    public bool IsPreviewSwitchOn { get; set; }
    public DynamicValue<VersionId> PreviewForm { get; set; }
    public DynamicValue<string> PreviewControlName { get; set; }
  }
}
