namespace RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers.KendoCharts
{
  // Options of the Kendo UI chart; they go to the client as camel-cased strings.

  public enum DashType
  {
    Solid,
    Dot,
    Dash,
    LongDash,
    DashDot,
    LongDashDot,
    LongDashDotDot
  }

  public enum Position
  {
    Top,
    Bottom
  }

  public enum Align
  {
    Left,
    Center,
    Right
  }

  public enum LegendPosition
  {
    Top,
    Bottom,
    Left,
    Right,
    Custom
  }

  public enum ChartType
  {
    Line,
    Area,
    Bar,
    Column,
    Pie,
    Donut
  }

  public enum ChartStyle
  {
    Normal,
    Smooth,
    Step
  }
}
