using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers.KendoCharts;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {

  /// <summary>
  /// Renders no tag of its own; the chart binds to an inner panel, and the whole Options object is
  /// serialized as the script argument.
  /// </summary>
  public class KendoChartControl : KendoBaseControl {

    /// <summary>
    /// Property names map one to one onto the client chart configuration through JsonProperty;
    /// renaming a C# property is safe, changing a JsonProperty name is not.
    /// </summary>
    public class ChartOptions {

      [JsonProperty("background")]
      public string Background { get; set; }
      
      public class TitleMarginOrPadding {
        [JsonProperty("bottom")]
        public int Bottom { get; set; } = 5;

        [JsonProperty("left")]
        public int Left { get; set; } = 5;

        [JsonProperty("right")]
        public int Right { get; set; } = 5;

        [JsonProperty("top")]
        public int Top { get; set; } = 5;
      }

      public class TitleBorder {        
        /// <summary>
        /// The defaults here give a zero-width solid border, so the border is present in the JSON
        /// but draws nothing until Width is raised.
        /// </summary>
        public TitleBorder(int width = 0, string color = "#e5e5e5", DashType dashType = DashType.Solid)
        {
          Width = width;
          Color = color;          
          DashType = dashType;          
        }
        /// <summary>
        /// Border Pane Color  "#e5e5e5" by default
        /// </summary>
        [JsonProperty("color")]
        public string Color { get; set; } = "#e5e5e5";
        

        [JsonProperty("dashType")]
        public DashType DashType { get; set; }

        /// <summary>
        /// Border Pane width  0  by default
        /// </summary>
        [JsonProperty("width")]
        public int Width { get; set; }
      }

      [JsonProperty("code")]
      public string Code { get; set; }

      [JsonProperty("color")]
      public string Color { get; set; }


      /// <summary>
      /// Chart title configuration.
      /// See Title class for configuration details.
      /// </summary>

      [JsonProperty("title")]
      public ChartTitle Title { get; set; } = new ChartTitle();


      /// <summary>
      /// Chart tooltip configuration
      /// </summary>
      [JsonProperty("tooltip")] public ChartTooltip Tooltip { get; set; } = new ChartTooltip();
      

      /// <summary>
      /// If set to true the chart will animate when its options are modified or the underlying data changes. For details
      /// about the various animations available in the chart.
      /// </summary>

      [JsonProperty("transitions")]
      public bool Transitions { get; set; } = true;

      /// <summary>
      /// A single (Axis) or an array of describing the value (numeric) axes in the chart.
      /// </summary>
      [JsonProperty("valueAxis")]
      public ChartAxis ValueAxis { get; set; } = new ChartAxis("value");

      /// <summary>
      /// A array of describing the category axes in the chart.
      /// Default: n/a 
      /// Note: Scatter charts do not support category axes.
      /// </summary>
      [JsonProperty("categoryAxis")]
      public ChartCategoryAxis CategoryAxis { get; set; } = new ChartCategoryAxis();

      /// <summary>
      /// Chart legend configuration
      /// See Legend for configuration details.
      /// </summary>
      [JsonProperty("legend")] public ChartLegend Legend { get; set; } = new ChartLegend();

      /// <summary>
      /// The data series to be displayed on the X axis.
      /// </summary>
      [JsonProperty("series")]
      public List<ChartSeries> Series { get; private set; } = new List<ChartSeries>();

      /// <summary>
      /// Chart default series configuration
      /// </summary>
      [JsonProperty("seriesDefaults")]
      public ChartSeriesDefault SeriesDefaults { get; set; } = new ChartSeriesDefault();



      /// <summary>
      /// Common base for all objects that allow Color, Font, Visible, Background, Border, and Padding setup
      /// </summary>
      public abstract class ChartCommonBase {

        /// <summary>
        /// Each derived type passes its own font, e.g. 16px for titles and 10px for tooltips and
        /// axis labels.
        /// </summary>
        protected ChartCommonBase(string defaultFont)
        {
          Font = defaultFont;
        }

        /// <summary>
        /// The text color. If set to null the color will be inherited. Default is null.
        /// </summary>        
        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// The font style and size of the text.
        /// </summary>
        [JsonProperty("font")]
        public string Font { get; set; }

        [JsonProperty("visible")]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Non-null by default, so it is always serialized and an inherited background is never
        /// used unless set to null.
        /// </summary>
        [JsonProperty("background")]
        public string Background { get; set; } = "white";

        [JsonProperty("border")]
        public TitleBorder Border { get; set; } = new TitleBorder(0, "#e5e5e5", DashType.Solid);

        [JsonProperty("padding")]
        public TitleMarginOrPadding Padding { get; set; } = new TitleMarginOrPadding();
      }

      /// <summary>
      /// Chart title configuration
      /// </summary>
      public class ChartTitle : ChartCommonBase {

        public ChartTitle() : base("16px Arial,Helvetica,sans-serif")
        {
        }

        [JsonProperty("position")]
        public Position Position { get; set; }

        /// <summary>
        /// Align: "left" "center" "right"
        /// </summary>

        [JsonProperty("align")]
        public Align Align { get; set; } = Align.Center;
       
        /// <summary>
        /// Chart title's text
        /// </summary>

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("margin")]
        public TitleMarginOrPadding Margin { get; set; } = new TitleMarginOrPadding();
      }
      
      /// <summary>
      /// The Tooltip configuration of the chart.
      /// </summary>
      public class ChartTooltip : ChartCommonBase {

        public ChartTooltip() : base("10px Arial,Helvetica,sans-serif")
        {
        }

        /// <summary>
        /// The format of the displayed content. By default the format from the series categoryAxis or valueAxis settings is used.
        /// </summary>
        [JsonProperty("format")]
        public string Format { get; set; } = "{0}";
     

        /// <summary>
        /// The opacity of the tooltip element.
        /// </summary>
        [JsonProperty("opacity")]
        public decimal Opacity { get; set; } = 1M;

        [JsonProperty("shared")]
        public bool Shared { get; set; }

        [JsonProperty("sharedTemplate")]
        public string SharedTemplate { get; set; }

        /// <summary>
        /// The template which renders the tooltip.
        /// </summary>
        [JsonProperty("template")]
        public string Template { get; set; } = "#= series.name #: #= value #";
      }

      /// <summary>
      /// Inherits the border shape (width, color, dashType) and adds visibility, defaulting to a
      /// 1px long-dash-dot-dot line.
      /// </summary>
      public class AxisLine : TitleBorder {

        public AxisLine() : base(1, "#e5e5e5", DashType.LongDashDotDot)
        {
        }

        /// <summary>
        /// Specifies whether to Show or not Axis Line. 
        /// </summary>
        [JsonProperty("visible")]
        public bool Visible { get; set; } = true;
      }

      

      /// <summary>
      /// The name is sent as "name" and lets series refer to this axis when several axes exist.
      /// </summary>
      public class ChartAxis
      {

        public ChartAxis(string name)
        {
          Name = name;
        }

        /// <summary>
        /// The axis labels configuration
        /// </summary>

        [JsonProperty("labels")]
        public AxisLabels Labels { get; set; } = new AxisLabels();

        /// <summary>
        /// The configuration of the value axis line.
        /// </summary>

        [JsonProperty("line")]
        public AxisLine Line { get; set; } = new AxisLine
        {
          Visible = true
        };

        /// <summary>
        /// This configuration section describes the major grid lines which divide the major units on the axis.
        /// </summary>

        [JsonProperty("majorGridLines")]
        public ChartGridLines MajorGridLines { get; set; } = new ChartGridLines
        {
          DashType = DashType.Solid
        };

        /// <summary>
        /// The minimum value for the value axis. By default, the minimum value is calculated from the series.
        /// </summary>
        [JsonProperty("min")]
        public object Min { get; set; }

        /// <summary>
        /// The name of the value axis. When using multiple axes with several series, the axis name is used as a reference.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Object so that a number, a date or an array can be passed; null is dropped by the
        /// serializer settings.
        /// </summary>
        [JsonProperty("axisCrossingValue")]
        public object AxisCrossingValue { get; set; }

        public class AxisLabels : ChartCommonBase {

          public AxisLabels() : base("10px Arial,Helvetica,sans-serif")
          {
          }

          [JsonProperty("format")]
          public string Format { get; set; } = "{0}";

          /// <summary>
          /// "auto" by default; a number of degrees may be assigned instead, which is why the type
          /// is object.
          /// </summary>
          [JsonProperty("rotation")]
          public object Rotation { get; set; } = "auto";

          /// <summary>
          /// The template which renders the label.
          /// </summary>

          [JsonProperty("template")]
          public string Template { get; set; }


        }

      }

      /// <summary>
      /// Represents the grid lines which divide the minor units on the axis.
      /// </summary>
      public class ChartGridLines : AxisLine
      {

        /// <summary>
        /// The number of intervals to skip before a grid line is displayed. 
        /// For example a value of 1 will display a gridline after advancing on step and skipping one gridline. 
        /// The rest of the Axis.MajorGridLines.step positions are not displayed. 
        /// The default value is 0.
        /// </summary>
        [JsonProperty("skip")]
        public int Skip { get; set; }

        /// <summary>
        /// The location of the grid lines according to the major axis units.For example, 
        /// a value of 1 will display a gridline after advancing one position.The default value is 1.
        /// </summary>
        [JsonProperty("step")]
        public int Step { get; set; } = 1;
      }

      /// <summary>
      /// The configuration of the category axis in the chart.
      /// </summary>
      public class ChartCategoryAxis : ChartAxis
      {

        /// <summary>
        /// The base initializer already sets Solid; this repeats it for the category axis.
        /// </summary>
        public ChartCategoryAxis() : base("category")
        {
          MajorGridLines.DashType = DashType.Solid;
        }

        /// <summary>
        /// The categories of the category axis. If not set, the category axis will be hidden.
        /// </summary>
        [JsonProperty("categories")]
        public string[] Categories { get; set; }

      }

      /// <summary>
      /// Chart legend configuration
      /// </summary>
      public class ChartLegend
      {
        /// <summary>
        /// Align to setup: Left, Center or Right
        /// </summary>
        [JsonProperty("align")]
        public Align Align { get; set; } = Align.Center;
        
        /// <summary>
        /// Position to setup: Left, Top, Right, Bottom or Custom
        /// </summary>
        [JsonProperty("position")]
        public LegendPosition Position { get; set; } = LegendPosition.Top;

        /// <summary>
        /// Show (true) or not (false) a Chart Legend
        /// </summary>
        [JsonProperty("visible")]
        public bool Visible { get; set; }

        /// <summary>
        /// Anonymous object serialized with the property name as written, so the key is "Font", not
        /// "font".
        /// </summary>
        [JsonProperty("labels")] public object Labels { get; set; }= new { Font = "10px Arial,Helvetica,sans-serif" };

        [JsonProperty("margin")] public TitleMarginOrPadding Margin { get; set; } = new TitleMarginOrPadding();
      }


      /// <summary>
      /// Chart default series configuration
      /// </summary>
      public class ChartSeriesDefault
      {
      
        /// <summary>
        /// The configuration of the series labels.
        /// <see cref="ChartOptions.ChartAxis.AxisLabels"/>
        /// </summary>        
        [JsonProperty("labels")]
        public object Labels { get; set; }
        
        /// <summary>
        /// Enums serialize as camel-cased strings through the converter in
        /// OwnJsonSerializerSettings, e.g. Line becomes "line".
        /// </summary>
        [JsonProperty("type")]
        public ChartType Type { get; set; } = ChartType.Line;

        [JsonProperty("style")]
        public ChartStyle Style { get; set; } = ChartStyle.Smooth;
      }

      /// <summary>
      /// Type is a plain string here, so it is sent verbatim and not converted like the enum in
      /// SeriesDefaults.
      /// </summary>
      public class ChartSeries
      {        

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("data")]
        public object[] Data { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("labels")]
        public object Labels { get; set; }       
      }

    }

    /// <summary>
    /// No wrapper tag is rendered; the panel added in CreateChildControls is the element the script
    /// targets.
    /// </summary>
    protected override bool ShouldRenderTags => false;
    protected override string InitializationJavaScriptFunction => "kendoArchChart";

    /// <summary>
    /// The client script finds the chart by this id, so it must be the panel's id, not the
    /// wrapper's.
    /// </summary>
    public override string ClientID => _chartPanel.ClientID;

    #region Implementation of IKendoControl

    /// <summary>
    /// Ignores the arguments collected so far and sends only Options.
    /// </summary>
    public override object PrepareArguments(Dictionary<string, object> currentArguments)
    {
      return Options;
    }
    #endregion

    /// <summary>
    /// Include keeps defaults such as false and 0 in the JSON so they override client defaults;
    /// nulls are still left out. A new settings object is built on every read.
    /// </summary>
    protected override JsonSerializerSettings OwnJsonSerializerSettings
    {
      get
      {
        return new JsonSerializerSettings
        {
          DefaultValueHandling = DefaultValueHandling.Include,
          NullValueHandling = NullValueHandling.Ignore,
          Converters = { new StringEnumConverter(new CamelCaseNamingStrategy(), true) }
        };
      }
    }

    protected override void CreateChildControls()
    {
      base.CreateChildControls();
      this.Controls.Add(_chartPanel);
    }

    private readonly Panel _chartPanel = new Panel();

    public ChartOptions Options { get; } = new ChartOptions();

  }
}
