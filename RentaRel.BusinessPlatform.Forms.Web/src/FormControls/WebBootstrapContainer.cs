/*
 * Abstract base for containers that create their child controls from definitions and lay them out
 * on a Bootstrap-style 12-column grid. FillControls looks up, for each definition type, a
 * constructor for the mapped control type, instantiates the control and hands it to the subclass's
 * AddBaseControl. CalculateFormColumns stretches the children's grid positions by an integer
 * factor so they fill 12 columns. CalculateColumnsWithFactor then walks the grid cell by cell,
 * building rows of cells that record span and leading empty columns. The constructor cache and the
 * definition-to-control mapping are static, so every container and thread shares them.
 */
using System;
using System.Collections.Concurrent;
using RentaRel.BusinessPlatform.Common.Web;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using static RentaRel.BusinessPlatform.Common.Web.StylesHelper;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Configuration;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Reflection;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    public abstract class WebBootstrapContainer : WebBaseControl
    {
        internal List<WebBaseControl> ControlsOnContainer { get; } = new List<WebBaseControl>();

        /// <summary>
        /// Keyed by definition type, so each mapping is resolved to a constructor delegate once and
        /// reused by all containers.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ParametrizedInstantiateObjectHandler> ControlsConstructors =
            new ConcurrentDictionary<Type, ParametrizedInstantiateObjectHandler>();

        /// <summary>
        /// Read from configuration once, when the type is initialized; definitions registered there
        /// afterwards are not seen unless the shared dictionary itself changes.
        /// </summary>
        private static readonly
            Dictionary<Type, Type> ControlDefinitionMappings = ObjectBuilder.GetInstance<IFormsConfiguration>().ControlDefinitionMappings;

        protected WebBootstrapContainer(ControlDefinition definition) : base(definition)
        {
        }

        public abstract void AddBaseControl(WebBaseControl baseControl);

        internal override bool AddWrapPanel => true;

        protected override DefaultClasses DefaultStyleClass => DefaultClasses.Default;

        protected void FillControls(List<ControlDefinition> controlDefinitions)
        {
            foreach (var controlDefinition in controlDefinitions)
            {

                // The cached constructor takes the definition as its single argument.
                var control = (WebBaseControl)GetConstructor(controlDefinition.GetType()).Invoke(new object[] { controlDefinition });
                control.BootstrapContainer = this;

                AddBaseControl(control);

                // The flag is OR-ed, so once any child in the form is a form group it stays true.
                Form.HasFormGroups |= controlDefinition is FormGroupDefinition;
            }
        }

        protected Row[] CalculateFormColumns(List<WebBaseControl> controls, int columnCount, int rowCount = -1)
        {
            int factor = 1;

            bool hasAnyControl = controls.Any();

            // Only counts below 12 are rescaled; 12 or more keep factor 1. Example: if the widest
            // control ends at column 4, factor is 3 and a control at column 1 spanning 2 is laid
            // out at column 3 spanning 6. With no controls the divisor is 1 and factor is 12.
            if (columnCount < 12)
            {
                columnCount = 12;
                int currentColumnCount = hasAnyControl
                    ? controls.Max(x => x.Column + x.ColumnSpan)
                    : 1;

                factor = columnCount / currentColumnCount;

                // A layout wider than 12 columns makes the integer factor 0, which is rejected
                // here.
                if (factor < 1)
                {
                    throw new MoreThanDefaultNumberOfColumnsException(columnCount);
                }

                // For example, an end column of 5 gives factor 2 and a remainder of 2, so the
                // stretched layout covers only 10 columns; the warning is shown only when this
                // container is the form itself.
                if (columnCount % currentColumnCount > 0 && this == Form)
                {
                    JsArgumentsHelper.AddDomReady(Page, $"Web.AddWarning('{Resources.Lang.FormsWeb.TheFormHasAnInvalidNumberOfColumns}');");
                }
            }

            // -1 means the caller gave no row count, so it is taken from the lowest Row + RowSpan.
            if (rowCount == -1)
            {
                rowCount = hasAnyControl
                    ? controls.Max(x => x.Row + x.RowSpan)
                    : 1;
            }

            return CalculateColumnsWithFactor(controls, columnCount, rowCount, factor);
        }

        private static Row[] CalculateColumnsWithFactor(List<WebBaseControl> controls, int columnCount, int rowCount,
            int factor)
        {
            var rows = new List<Row>();
            // A zero or negative column or row count yields an empty array.
            if (columnCount > 0 && rowCount > 0)
            {
                int o = 0;
                int r = -1;
                int c = columnCount;
                int offset = 0;
                Row factRow = null;
                

                // Sorts the caller's list in place, row by row and then by column, because the
                // walk below only ever looks at the next unplaced control.
                controls.Sort(BaseControlPlaceComparison);

                // c starts at columnCount, so the first pass opens row 0; the loop ends after the
                // last row is filled to columnCount.
                while (r < rowCount - 1 || c < columnCount)
                {
                    if (c >= columnCount)
                    {
                        offset = 0;
                        c = 0;

                        factRow = new Row();

                        rows.Add(factRow);

                        r++;
                    }

                    Cell factCell = null;

                    
                    if ( o < controls.Count )
                    {
                        WebBaseControl control = controls[o];
                        // A control is placed only when its scaled column and its row match the
                        // current position exactly; otherwise one column is skipped and counted in
                        // offset.
                        if (control.Column * factor == c && control.Row == r)
                        {
                            factCell = new Cell()
                            {
                                ControlType = control.GetType().Name,
                                ColumnSpan = control.ColumnSpan * factor,
                                Offset = offset
                            };
                            // offset is reset after each placed cell and at each row start, so it
                            // is the number of empty columns just before this cell. Example with
                            // factor 1: a control at column 3 spanning 4 gets Offset 3, and c
                            // moves to 7.
                            offset = 0;

                            factCell.Controls.Add(control);

                            o++;

                            c += control.ColumnSpan * factor;
                        }
                        else
                        {
                            c++;
                            offset++;
                        }
                    }
                    else
                    {
                        c++;
                        offset++;
                    }

                    if (factCell != null)
                    {
                        factRow.Cells.Add(factCell);
                    }
                }
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Row-major ordering used by the sort: the row difference decides, and the column
        /// difference only breaks ties.
        /// </summary>
        internal static int BaseControlPlaceComparison(WebBaseControl control1, WebBaseControl control2)
        {
            if (control1.Row != control2.Row)
            {
                return control1.Row - control2.Row;
            }
            else
            {
                return control1.Column - control2.Column;
            }
        }

        /// <summary>
        /// Builds and caches a constructor delegate for the control type that configuration maps to
        /// the given definition type.
        /// </summary>
        public static ParametrizedInstantiateObjectHandler GetConstructor(Type definitionType)
        {
            return ControlsConstructors.GetOrAdd(definitionType, k =>
            {
                if (ControlDefinitionMappings.TryGetValue(definitionType, out Type newControlType))
                {
                    return Framework.Reflection.ObjectBuilderHelper.CreateInstantiateObjectHandler(newControlType, new[] { definitionType });
                }

                // The throw happens inside the GetOrAdd factory, so nothing is cached and every
                // later call for an unmapped type throws again.
                throw new Exception(string.Format(Forms.Resources.Lang.Forms.NieZnalezionoOdpowiedniegoTypuDoUtworzeniaKontrolkiODefinicjiTypu0,
                    definitionType));
            });
        }

    }
}
