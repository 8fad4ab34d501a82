/*
 * Builds a chart control from a chart definition, choosing Kendo chart options and series from the
 * configured chart type. FillControlCollection sets the shared options and then dispatches: donut
 * and pie charts get their series from PrepareDonutSeries or PreparePieSeries, and every other
 * type goes through BindSeries and PrepareSeries. Each series runs its own SQL query through
 * GetData after the parent-key placeholders are replaced with the id from ComputeParentId. For
 * category charts, the captions of all series are merged by row position into one set of
 * category-axis labels. GetCtlTreeRecord exposes the resolved definition values lazily.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
using KendoCharts = RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers.KendoCharts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(ChartControlDefinition))]
    public class WebChartControl : WebBaseControl
    {
        /// <summary>
        /// The definition is stored under its interface so every later read goes through
        /// IChartControlDefinition, while the constructor still requires the concrete
        /// ChartControlDefinition.
        /// </summary>
        private readonly IChartControlDefinition _definition;

        public override string ValidClientId => ClientID;

        /// <summary>
        /// Each of these tokens found in a series query is textually replaced by the computed
        /// parent id before the query runs, so either spelling works in a definition.
        /// </summary>
        private readonly string[] _predefinedParentKeys = new[] { "@Parent", "@Nadrzędny" };

        public WebChartControl(ChartControlDefinition definition)
            : base(definition)
        {
            _definition = definition;
        }

        /// <summary>
        /// Options common to every chart type are set first, and the type-specific binder then adds
        /// the series and adjusts axes and labels. A donut reads the Series list, while a pie reads
        /// only the single PieSeries definition.
        /// </summary>
        protected override void FillControlCollection()
        {
            KendoChartControl chartControl = new KendoChartControl();

            // The title is a dynamic value resolved against this control at build time.
            chartControl.Options.Title.Text = _definition.Title.GetValueOrDefault(this);
            if (!string.IsNullOrEmpty(_definition.ValueFormat))
            {
                chartControl.Options.ValueAxis.Labels.Format = _definition.ValueFormat;
            }
            chartControl.Options.SeriesDefaults.Style = _definition.ChartStyle;
            chartControl.Options.SeriesDefaults.Type = _definition.ChartType;
            chartControl.Options.Code = _definition.JavaScriptCode;

            switch (_definition.ChartType)
            {
                case KendoCharts.ChartType.Donut:
                    BindDonutSeries(chartControl, _definition.Series);
                    break;
                case KendoCharts.ChartType.Pie:
                    BindPieSeries(chartControl, _definition.PieSeries);
                    break;
                default:
                    BindSeries(chartControl, _definition.Series);
                    break;
            }

            Controls.Add(chartControl);
        }

        /// <summary>
        /// Each series runs its own query, and the captions of each series are merged into
        /// listOfCategories, which is keyed by row position. Value labels are shown only when
        /// ValueDisplayFormat is set, and its text is used as the Kendo template as given.
        /// </summary>
        private void BindSeries(KendoChartControl chartControl,
            IEnumerable<ChartSeriesDefinition> series)
        {
            List<object> minimums = new List<object>();
            List<object> maximums = new List<object>();
            var listOfCategories = new Dictionary<int, HashSet<string>>();

            foreach (var chartSeriesDefinition in series)
            {
                var tmpCaptions = new List<string>();
                var preparedSeries = PrepareSeries(chartSeriesDefinition, tmpCaptions, out var minimum, out var maximum);
                
                MergeCaptions(listOfCategories, tmpCaptions);
                
                chartControl.Options.Series.Add(preparedSeries);
                minimums.Add(minimum);
                maximums.Add(maximum);
            }

            chartControl.Options.ValueAxis.Line.Color = "gray";
            chartControl.Options.CategoryAxis.Line.Color = "gray";

            // Captions that differ between series at the same row position are stacked in one
            // label. For example, series A yielding "Jan","Feb" and series B yielding "Jan","Mar"
            // give positions {Jan} and {Feb,Mar}, rendered as "Jan" and "Feb\nMar".
            chartControl.Options.CategoryAxis.Categories = listOfCategories.Values.Select(x => string.Join("\n", x)).ToArray();
            if (!string.IsNullOrWhiteSpace(_definition.ValueDisplayFormat))
            {
                chartControl.Options.SeriesDefaults.Labels = new
                {
                    visible = true,
                    background = "transparent",
                    position = "outsideEnd",
                    template = _definition.ValueDisplayFormat
                };
            }
        }

        /// <summary>
        /// Builds the Kendo label template for donut and pie charts. With formatValue "n2" the
        /// result is "#= category #: \n #= kendo.format('n2',value)#". With an empty format the raw
        /// value is printed after the category. Any other chart type only shows the value.
        /// </summary>
        private string GetDisplayValueFormatTemplate(string formatValue)
        {
            string template = string.Empty;
            switch (_definition.ChartType)
            {
                case KendoCharts.ChartType.Donut:
                    template = string.IsNullOrEmpty(formatValue)
                        ? "#= category #: \n #= value#"
                        : "#= category #: \n #= kendo.format('" + formatValue + "',value)#";
                    break;
                case KendoCharts.ChartType.Pie:
                    template = string.IsNullOrEmpty(formatValue)
                        ? "#= category #: \n #= value#"
                        : "#= category #: \n #= kendo.format('" + formatValue + "',value)#";
                    break;
                default:
                    template = "#= value#";
                    break;
            }
            
            return template;
        }

        /// <summary>
        /// Pie charts have no axes or legend, so these options are nulled or hidden. Labels are
        /// always on, showing category and value through GetDisplayValueFormatTemplate.
        /// </summary>
        private void BindPieSeries(KendoChartControl chartControl, ChartPieSeriesDefinition series)
        {
            chartControl.Options.Series.Add(PreparePieSeries(series));
            chartControl.Options.CategoryAxis = null;
            chartControl.Options.ValueAxis = null;
            chartControl.Options.Legend.Visible = false;
            chartControl.Options.Tooltip.Template = null;
            chartControl.Options.SeriesDefaults.Labels = new
            {
                visible = true,
                background = "transparent",
                position = "outsideEnd",
                template = GetDisplayValueFormatTemplate(_definition.ValueDisplayFormat),
            };
        }

        /// <summary>
        /// Adds one donut ring per series definition and applies the same axis, legend and label
        /// settings as the pie binder.
        /// </summary>
        private void BindDonutSeries(KendoChartControl chartControl,
            IEnumerable<ChartSeriesDefinition> series)
        {
            chartControl.Options.Series.AddRange(series.Select(PrepareDonutSeries));
            chartControl.Options.CategoryAxis = null;
            chartControl.Options.ValueAxis = null;
            chartControl.Options.Legend.Visible = false;
            chartControl.Options.Tooltip.Template = null;
            chartControl.Options.SeriesDefaults.Labels = new
            {
                visible = true,
                background = "transparent"
                ,
                position = "outsideEnd",
                template = GetDisplayValueFormatTemplate(_definition.ValueDisplayFormat),
            };
        }

        /// <summary>
        /// A series contributes captions only when it produced at least one and none is null. The
        /// caption at position i joins the set at key i, so duplicates at the same position
        /// collapse into one entry.
        /// </summary>
        private static void MergeCaptions(IDictionary<int, HashSet<string>> listOfCategories, List<string> tmpCaptions)
        {
            if (tmpCaptions.Any() && tmpCaptions.All(x => x != null))
            {
                for (var index = 0; index < tmpCaptions.Count; index++)
                {
                    if (!listOfCategories.TryGetValue(index, out var list))
                    {
                        list = new HashSet<string>();
                        listOfCategories.Add(index, list);
                    }

                    list.Add(tmpCaptions[index]);
                }
            }
        }

        /// <summary>
        /// Fills captions as a side effect for the caller to merge. Captions are collected only
        /// when the result table has the configured category column. Without it, the values are
        /// still read but no categories are added.
        /// </summary>
        private KendoChartControl.ChartOptions.ChartSeries PrepareSeries(ChartSeriesDefinition seriesDefinition,
            ICollection<string> captions, out object minimum, out object maximum)
        {
            List<object> data = new List<object>();

            int parentId = ComputeParentId();

            var sqlQuery = _predefinedParentKeys
                .Aggregate(seriesDefinition.SqlQuery, (current, predefinedKey) => current
                    .Replace(predefinedKey, parentId.ToString()));

            DataTable dataTable = GetData(sqlQuery);

            if (dataTable.Columns.Contains(seriesDefinition.CategoryColumnName))
            {
                foreach (var dataRow in dataTable.Rows.OfType<DataRow>())
                {
                    // With CategoryAxisFormat set, the cell is passed as argument {0} to
                    // string.Format. For example, format "Q{0}" and cell 3 give "Q3".
                    var category = string.IsNullOrEmpty(_definition.CategoryAxisFormat)
                        ? dataRow[seriesDefinition.CategoryColumnName].ToString()
                        : string.Format(_definition.CategoryAxisFormat, dataRow[seriesDefinition.CategoryColumnName]);

                    data.Add(dataRow[seriesDefinition.ValueColumnName]);
                    captions.Add(category);
                }
            }
            else
            {
                data.AddRange(dataTable.Rows.OfType<DataRow>().Select(dataRow => dataRow[seriesDefinition.ValueColumnName]));
            }

            // The minimum and maximum are computed over the raw cell objects of this series.
            minimum = data.Min();
            maximum = data.Max();
            // Non-donut charts get a plain array of values, while donut charts get category/value
            // objects built from the same rows. Color falls back to null when the dynamic color
            // has no value.
            return new KendoChartControl.ChartOptions.ChartSeries
            {
                Name = seriesDefinition.Name,
                Data = _definition.ChartType != KendoCharts.ChartType.Donut
                    ? data.ToArray()
                    : dataTable.Rows.OfType<DataRow>().Select(dataRow => new
                    {
                        category = dataRow[_definition.PieSeries.CategoryColumnName].ToString(),
                        value = dataRow[_definition.PieSeries.ValueColumnName]
                    }).Cast<object>().ToArray(),
                Color = seriesDefinition.Color.GetValueOrDefault(this)?.ToString()
            };
        }

        /// <summary>
        /// The series type is fixed to "pie". Each row becomes a category/value pair read from the
        /// PieSeries column names.
        /// </summary>
        private KendoChartControl.ChartOptions.ChartSeries PreparePieSeries(ChartPieSeriesDefinition seriesDefinition)
        {
            int parentId = ComputeParentId();

            var sqlQuery = _predefinedParentKeys
                .Aggregate(seriesDefinition.SqlQuery, (current, predefinedKey) => current
                    .Replace(predefinedKey, parentId.ToString()));

            DataTable dataTable = GetData(sqlQuery);
            return new KendoChartControl.ChartOptions.ChartSeries
            {
                Type = "pie",
                Data = dataTable.Rows.OfType<DataRow>().Select(dataRow => new
                {
                    category = dataRow[_definition.PieSeries.CategoryColumnName].ToString(),
                    value = dataRow[_definition.PieSeries.ValueColumnName]
                }).Cast<object>().ToArray()
            };
        }

        /// <summary>
        /// Same query flow as the pie series, but it uses this series' own category and value
        /// columns and keeps its name so several rings can be told apart.
        /// </summary>
        private KendoChartControl.ChartOptions.ChartSeries PrepareDonutSeries(ChartSeriesDefinition seriesDefinition)
        {
            int parentId = ComputeParentId();

            var sqlQuery = _predefinedParentKeys
                .Aggregate(seriesDefinition.SqlQuery, (current, predefinedKey) => current
                    .Replace(predefinedKey, parentId.ToString()));

            DataTable dataTable = GetData(sqlQuery);

            return new KendoChartControl.ChartOptions.ChartSeries
            {
                Name = seriesDefinition.Name,
                Type = "donut",
                Data = dataTable.Rows.OfType<DataRow>().Select(dataRow => new
                {
                    category = dataRow[seriesDefinition.CategoryColumnName].ToString(),
                    value = dataRow[seriesDefinition.ValueColumnName]
                }).Cast<object>().ToArray()
            };
        }

        /// <summary>
        /// The query runs against the data context named by the string literal. A failure is logged
        /// together with the command and rethrown with `throw;`, which keeps the original stack
        /// trace.
        /// </summary>
        private DataTable GetData(string sqlQuery)
        {
            SqlCommand sqlCommand = new SqlCommand(sqlQuery);

            try
            {
                return DataContext.Current("LIST_CONTEXT_NAME").LoadDataTable(sqlCommand);
            }
            catch (Exception exception)
            {
                DataLoaderHelper.LogSqlException(exception, sqlCommand);
                throw;
            }
        }

        /// <summary>
        /// Resolves the parent id in this priority order: an explicit ParentId from the definition;
        /// then the parent container's ParentElementID, unless there is no container or it is -1;
        /// then the current DataAccess element's id; otherwise -1.
        /// </summary>
        private int ComputeParentId()
        {
            var containerParentElementId = ParentContainer?.ParentElementID ?? -1;

            if (!_definition.ParentId.IsNullOrEmpty())
            {
                return _definition.ParentId.GetValue(this);
            }

            if (containerParentElementId == -1)
            {
                return DataAccess.Element?.Id ?? -1;
            }

            return containerParentElementId;
        }

        /// <summary>
        /// Each entry is a delegate, so a value is computed only when FillCtlTree asks for it.
        /// ParentId is reported as the resolved id from ComputeParentId, not the raw definition
        /// value.
        /// </summary>
        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var result = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(
                result,
                a_referencedPaths,
                new Dictionary<String, Func<Object>>() {
                    {
                        "Title", () =>
                        _definition.Title?.GetValue(this)
                    },
                    {
                        "ChartStyle", () =>
                        _definition.ChartStyle.ToString()
                    },
                    {
                        "ChartType", () =>
                        _definition.ChartType.ToString()
                    },
                    {
                        "ValueFormat", () =>
                        _definition.ValueFormat
                    },
                    {
                        "JavaScriptCode", () =>
                        _definition.JavaScriptCode
                    },
                    {
                        "ParentId", () =>
                        ComputeParentId()
                    }
                });

            return result;
        }

    }
}
