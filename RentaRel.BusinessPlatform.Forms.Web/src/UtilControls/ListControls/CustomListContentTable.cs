/*
 * Wraps recurrent list panels into table rows for two display modes, and both modes share the
 * title lookup in CustomListContentTable. Accordion mode puts a title span above each panel and
 * hides the rows of ghost and closing panels. Tab-strip mode keeps one header row that holds a ul.
 * AddPanel subscribes each panel and closing panel to PreRender, and that event moves the panel's
 * title, delete button or add button into a new li of the list. Render then picks the active tab
 * if SetActive has not. Header items therefore exist only after PreRender has run.
 */
using System.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Extensions;
using RentaRel.BusinessPlatform.Forms.Extensions;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls.Buttons;
using WebControl = System.Web.UI.WebControls.WebControl;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls
{
    public abstract class CustomListContentTable : ListContentTable
    {
        /// <summary>
        /// Uses the recurrent element's title and falls back to the sub form control's title only
        /// when the first lookup returns null; a missing SubForm leads to GetTitle(null), which
        /// returns null.
        /// </summary>
        protected string GetTitle(RecurrentElementPanel element)
        {
            var result = GetTitle(element.MyRecurrentElement);

            return result ?? GetTitle(element.SubForm?.SubFormControl);
        } // Get Title

        protected string GetTitle(WebPortlet container)
        {
            if (container == null)
            {
                return null;
            }

            string title = null;

            // The Title dynamic value is evaluated inside ComputeWithCurrentControl with the
            // container's configuration, and the result leaves the callback through the captured
            // title variable.
            container.ComputeWithCurrentControl(container.Configuration, () =>
            {
                title = DynamicValue.GetValueOrDefault<string>(container.Title, container, null);
            });

            // Reading a title also hides the container's header control when the portlet is not
            // collapsible, so calling this method changes visibility as a side effect.
            if (!container.ComputedCollapsible && container.HeaderControl != null)
            {
                container.HeaderControl.Visible = false;
            }

            return title;
        } // Get Title
    }

    public class ListContentTableForAccordionMode : CustomListContentTable
    {
        protected override Bootstrap.Row EncapsulateWithRow(System.Web.UI.Control control)
        {
            var row = new Bootstrap.Row();
            var cell = new Bootstrap.Cell();

            if (control is RecurrentElementPanel element)
            {
                // A delegate is passed instead of a computed string, so GetTitle runs when the
                // literal control invokes it rather than while the row is built.
                cell.Controls.Add(new WebControl(System.Web.UI.HtmlTextWriterTag.Span)
                {
                    Controls = { new HtmlControls.OnRenderFillLiteralControl(() => GetTitle(element)) },
                    CssClass = "a-accordion-title"
                });
            }

            if (control is RecurrentElementEmptyInfoPanel emptyInfoPanel)
            {
                // Empty-info panels still get a row and cell, but they are told not to render.
                emptyInfoPanel.ShouldRender = false;
            }

            cell.Controls.Add(control);

            row.Cells.Add(cell);
            // Ghost and closing panels keep their row in the table, but the row is hidden; unlike
            // the base class, this also hides closing panels.
            row.Visible = !(control is RecurrentElementGhostPanel) && !(control is RecurrentElementClosingPanel);
            row.RenderWithoutRowClass = true;

            return row;
        } // Encapsulate With Row
    }

    public class ListContentTableWithHeaderRow : CustomListContentTable
    {
        /// <summary>
        /// Holds one li per tab header; it sits in row 0, whose row and cell render no tags of
        /// their own.
        /// </summary>
        private readonly WebControl _list = new WebControl(System.Web.UI.HtmlTextWriterTag.Ul);
        /// <summary>
        /// Becomes true once SetActive marks any visible item; Render picks a default active item
        /// only while it is false.
        /// </summary>
        private bool _activeIsSet;
        /// <summary>
        /// Set to the panel passed to AddPanel with isNew true; it is used to mark that panel's tab
        /// active and to choose the default tab in Render.
        /// </summary>
        private WebControl _addedControl;
        private const string StateActive = "k-state-active";

        public string LastAddedId
        {
             get
             {
                  // Returns the ClientID of the second-to-last list item, and null until a new
                  // panel was added and the list has at least two items; with items A, B and C it
                  // returns B's ClientID.
                  if (_addedControl == null || _list.Controls.Count <= 1)
                  {
                       return null;
                  }

                  return (_list.Controls.OfType<System.Web.UI.Control>().ElementAt(_list.Controls.Count - 2))?.ClientID;
             }
        } // Last Added Id

        public void SetActive(string id)
        {
            _list.Controls.OfType<WebControl>().ToList().ForEach(x =>
            {
                // Only a visible item with the given ClientID becomes active; every other item has
                // its CssClass replaced by an empty string, which drops any other class it had.
                var isActive = x.ClientID == id && x.Visible;
                _activeIsSet |= isActive;
                x.CssClass = isActive ? StateActive : string.Empty;
            });
        } // Set Active

        public ListContentTableWithHeaderRow()
        {
            // Row 0 of this table is the header row holding the list, so panel rows start at index
            // 1.
            Rows.Add(new Bootstrap.Row
            {
                ShouldRenderTags = false,
                Cells =
                {
                    new Bootstrap.Cell
                    {
                        ShouldRenderTags = false,
                        Controls = { _list }
                    }
                }
            });
        }

        public override void AddPanel(RecurrentElementBasePanel control, bool isNew = false)
        {
            if (isNew)
            {
                _addedControl = control;
            }

            if (control is RecurrentElementPanel)
            {
                // Header items are built in the PreRender handlers rather than here, so titles are
                // read late in the page cycle.
                control.PreRender += RecurrentElementPanelOnPreRender;
            }
            else if (control is RecurrentElementClosingPanel)
            {
                control.PreRender += RecurrentElementClosingPanelOnPreRender;
            }

            base.AddPanel(control, isNew);
        }

        public override void MarkPanelAt(RecurrentElementBasePanel control, int index)
        {
            // Inserts into Panels one position lower than requested, so index 3 inserts at
            // position 2.
            base.MarkPanelAt(control, index - 1);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Runs only when SetActive marked nothing. With no new panel, the first item becomes
            // active. If the new panel reports that it should not be rendered, the last visible
            // item before the final list item becomes active instead.
            if (!_activeIsSet && _list.Controls.Count > 0)
            {
                 if (_addedControl == null)
                 {
                     _list.Controls.OfType<WebControl>().First().CssClass = StateActive;
                 }
                 else if (_addedControl is Bootstrap.IShouldBeRendered shouldBeRenderedAddedControl && !shouldBeRenderedAddedControl.ShouldBeRendered)
                 {
                     _list.Controls.OfType<WebControl>()
                         .Take(_list.Controls.Count - 1)
                         .Where(c => c.Visible)
                         .Last().CssClass = StateActive;
                 }
            }

            var lastControl = _list.Controls.OfType<WebControl>().Last();
            // The final item is shown whenever its first child is an AddButton whose ShowButton is
            // true, whatever visibility was set earlier.
            if (lastControl.Controls[0] is AddButton b && b.ShowButton)
            {
                lastControl.Visible = true;
            }

            base.Render(writer);
        }

        private void RecurrentElementClosingPanelOnPreRender(object sender, System.EventArgs eventArgs)
        {
            var panel = (RecurrentElementClosingPanel)sender;

            // Each handler unsubscribes itself, so a panel contributes at most one list item.
            panel.PreRender -= RecurrentElementClosingPanelOnPreRender;

            var button = panel.AddButton;
            // The add button is detached from the closing panel and placed in its own li, which
            // AddNewItem marks with data-add-button.
            button.Parent.Controls.Remove(button);
            AddNewItem(button, true);
        }

        private void RecurrentElementPanelOnPreRender(object sender, System.EventArgs eventArgs)
        {
            var panel = (RecurrentElementPanel)sender;

            panel.PreRender -= RecurrentElementPanelOnPreRender;
            var titleLabel = new System.Web.UI.HtmlControls.HtmlGenericControl("span") { InnerText = GetTitle(panel) };
            titleLabel.Attributes["class"] = "a-tab-header";
            var listLine = AddNewItem(titleLabel);
            // A tab starts active only if its panel is the one added as new and that panel should
            // be rendered.
            listLine.CssClass = panel.ShouldBeRendered && panel == _addedControl ? StateActive : string.Empty;
            AttachEvent(panel, listLine);

            var deleteButton = panel.MyDeleteButton;
            // The delete button is moved out of the panel into a span inside the tab header li.
            deleteButton.Parent.Controls.Remove(deleteButton);
            deleteButton.Attributes["onclick"] = "tabStrip.StopPropagation(event)";
            listLine.Controls.Add(new WebControl(System.Web.UI.HtmlTextWriterTag.Span) { CssClass = "a-remove-button", Controls = { deleteButton } });
        }

        /// <summary>
        /// Copies the element's computed visibility to the header li the first time
        /// VisibilityComputed fires. A null ComputedControlVisibility leaves the li unchanged. The
        /// handler is held in a variable first so the lambda can remove itself after that first
        /// call.
        /// </summary>
        private static void AttachEvent(RecurrentElementPanel element, WebControl li)
        {
            System.EventHandler handler = null;
            handler = (sender, args) =>
            {
                if (element.MyRecurrentElement.ComputedControlVisibility.HasValue)
                {
                    li.Visible = element.MyRecurrentElement.ComputedControlVisibility.Value;
                }

                element.MyRecurrentElement.VisibilityComputed -= handler;
            };
            element.MyRecurrentElement.VisibilityComputed += handler;
        } // Attach Event

        private WebControl AddNewItem(System.Web.UI.Control control, bool isAddButton = false)
        {
            var listItem = new WebControl(System.Web.UI.HtmlTextWriterTag.Li) { Controls = { control } };
            if (isAddButton)
            {
                listItem.Attributes["data-add-button"] = "1";
            }

            _list.Controls.Add(listItem);
            // The id attribute is set after the li joins the list, so it holds the same ClientID
            // that SetActive compares and LastAddedId returns.
            listItem.Attributes["id"] = listItem.ClientID;

            return listItem;
        } // Add New Item
    }
}
